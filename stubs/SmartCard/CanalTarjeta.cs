// Stand-in: canal de remoting del lector de la tarjeta .NET (el que lleva las llamadas del proxy
// CardModuleService en APDU hasta el servicio del módulo en la tarjeta). Aquí las atiende una
// tarjeta en memoria (TarjetaMemoria), una por lector.
//
// URL del módulo, como la de la tarjeta real: "apdu://<lector>/MSCM", p. ej. "apdu://selfdiscover/MSCM"
// (selfdiscover = el primer lector con tarjeta; otro nombre de lector da otra tarjeta).
// Uso: CanalTarjeta.Registrar(); var cm = (CardModuleService)Activator.GetObject(typeof(CardModuleService), url);
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Messaging;

namespace SmartCard
{
    public class CanalTarjeta : IChannelSender
    {
        public const string Esquema = "apdu://";
        public const string Servicio = "MSCM";

        private static readonly Dictionary<string, TarjetaMemoria> tarjetas = new Dictionary<string, TarjetaMemoria>(StringComparer.OrdinalIgnoreCase);
        private static bool registrado;

        /// <summary>Registra el canal una sola vez por proceso.</summary>
        public static void Registrar()
        {
            lock (tarjetas)
            {
                if (registrado) return;
                ChannelServices.RegisterChannel(new CanalTarjeta(), false);
                registrado = true;
            }
        }

        /// <summary>La tarjeta insertada en el lector; se crea nueva (PIN de usuario "0000") la primera vez.</summary>
        public static TarjetaMemoria Tarjeta(string lector)
        {
            lock (tarjetas)
            {
                TarjetaMemoria t;
                if (!tarjetas.TryGetValue(lector, out t)) tarjetas[lector] = t = new TarjetaMemoria();
                return t;
            }
        }

        public string ChannelName { get { return "apdu"; } }

        public int ChannelPriority { get { return 0; } }

        public string Parse(string url, out string objectURI)
        {
            objectURI = null;
            if (url == null || !url.StartsWith(Esquema, StringComparison.OrdinalIgnoreCase)) return null;
            int barra = url.IndexOf('/', Esquema.Length);
            if (barra < 0) return url;
            objectURI = url.Substring(barra + 1);
            return url.Substring(0, barra);
        }

        public IMessageSink CreateMessageSink(string url, object remoteChannelData, out string objectURI)
        {
            string canal = Parse(url, out objectURI);
            if (canal == null) return null;
            return new Receptor(canal.Substring(Esquema.Length), objectURI);
        }

        /// <summary>Lleva cada llamada del proxy al miembro del mismo nombre de la tarjeta del lector.</summary>
        private class Receptor : IMessageSink
        {
            private readonly string lector;
            private readonly string servicio;

            public Receptor(string lector, string servicio)
            {
                this.lector = lector;
                this.servicio = servicio;
            }

            public IMessageSink NextSink { get { return null; } }

            public IMessage SyncProcessMessage(IMessage msg)
            {
                IMethodCallMessage llamada = (IMethodCallMessage)msg;
                try
                {
                    if (!Servicio.Equals(servicio, StringComparison.OrdinalIgnoreCase))
                        throw new RemotingException("Servicio no encontrado en la tarjeta: " + servicio);
                    TarjetaMemoria tarjeta = Tarjeta(lector);
                    MethodInfo metodo = typeof(TarjetaMemoria).GetMethod(llamada.MethodName, (Type[])llamada.MethodSignature);
                    if (metodo == null) throw new RemotingException("Método no soportado por la tarjeta: " + llamada.MethodName);
                    // Los arreglos viajan copiados, como por el lector.
                    object[] args = new object[llamada.ArgCount];
                    for (int i = 0; i < args.Length; i++) args[i] = Copia(llamada.GetArg(i));
                    object resultado;
                    lock (tarjeta) resultado = metodo.Invoke(tarjeta, args);
                    return new ReturnMessage(Copia(resultado), null, 0, llamada.LogicalCallContext, llamada);
                }
                catch (TargetInvocationException e)
                {
                    return new ReturnMessage(e.InnerException, llamada);
                }
                catch (Exception e)
                {
                    return new ReturnMessage(e, llamada);
                }
            }

            public IMessageCtrl AsyncProcessMessage(IMessage msg, IMessageSink replySink)
            {
                replySink.SyncProcessMessage(SyncProcessMessage(msg));
                return null;
            }

            private static object Copia(object o)
            {
                return o is Array a ? a.Clone() : o;
            }
        }
    }
}
