// Stand-in: servicios externos de la CA de demostración (no son los servicios reales).
// Un HttpListener en 127.0.0.1 que despacha cada ruta a su manejador; se inicia como programa
// de consola (Program.Main) o dentro del proceso de las pruebas (Servidor.Iniciar).
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Threading;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.X509;

namespace Servicios
{
    public static class Servidor
    {
        public const string Prefijo = "http://127.0.0.1:8733/";

        private static HttpListener listener;

        /// <summary>Ruta (sin prefijo, sin barra final) y su manejador.</summary>
        private static readonly Dictionary<string, Action<HttpListenerContext>> rutas = new Dictionary<string, Action<HttpListenerContext>>
        {
            { "/ocsp", Ocsp.Atender },
            { "/crl", Crl.Atender },
            { "/tsa", Tsa.Abierta },
            { "/tsa-basica", Tsa.Basica },
            { "/tsa-firmada", Tsa.Firmada },
            { "/firmaHash", FirmaHash.Atender },
            { "/WSTimeStamp", WSTimeStamp.Atender },
        };

        /// <summary>Inicia el servidor una sola vez por proceso; las llamadas siguientes no hacen nada.</summary>
        public static void Iniciar()
        {
            lock (rutas)
            {
                if (listener != null) return;
                listener = new HttpListener();
                listener.Prefixes.Add(Prefijo);
                listener.Start();
                new Thread(Escuchar) { IsBackground = true }.Start();
            }
        }

        private static void Escuchar()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); } catch { return; }
                ThreadPool.QueueUserWorkItem(_ => Atender(ctx));
            }
        }

        private static void Atender(HttpListenerContext ctx)
        {
            try
            {
                string ruta = ctx.Request.Url.AbsolutePath.TrimEnd('/');
                Action<HttpListenerContext> manejador = null;
                foreach (var r in rutas)
                    if (ruta == r.Key || ruta.StartsWith(r.Key + "/")) manejador = r.Value;
                if (manejador == null) ctx.Response.StatusCode = 404;
                else manejador(ctx);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                try { ctx.Response.StatusCode = 500; } catch { }
            }
            try { ctx.Response.Close(); } catch { }
        }

        /// <summary>Lee el cuerpo completo de la petición.</summary>
        public static byte[] Cuerpo(HttpListenerContext ctx)
        {
            MemoryStream ms = new MemoryStream();
            ctx.Request.InputStream.CopyTo(ms);
            return ms.ToArray();
        }

        /// <summary>Escribe la respuesta con su tipo de contenido.</summary>
        public static void Responder(HttpListenerContext ctx, byte[] datos, string tipo)
        {
            ctx.Response.ContentType = tipo;
            ctx.Response.ContentLength64 = datos.Length;
            ctx.Response.OutputStream.Write(datos, 0, datos.Length);
        }

        /// <summary>Carpeta ca/ junto al ensamblado, con los certificados y llaves de la CA de demostración.</summary>
        public static string CarpetaCa
        {
            get { return Path.Combine(Path.GetDirectoryName(typeof(Servidor).Assembly.Location), "ca"); }
        }

        /// <summary>Abre un PKCS#12 de ca/ (contraseña 1234) y devuelve su llave y su certificado.</summary>
        public static void Cargar(string nombre, out AsymmetricKeyParameter llave, out X509Certificate certificado)
        {
            using (FileStream fs = File.OpenRead(Path.Combine(CarpetaCa, nombre + ".p12")))
            {
                Pkcs12Store store = new Pkcs12StoreBuilder().Build();
                store.Load(fs, "1234".ToCharArray());
                foreach (string alias in store.Aliases)
                {
                    if (store.IsKeyEntry(alias))
                    {
                        llave = store.GetKey(alias).Key;
                        certificado = store.GetCertificate(alias).Certificate;
                        return;
                    }
                }
            }
            throw new InvalidOperationException("Sin llave en " + nombre);
        }

        /// <summary>Seriales revocados (hexadecimal, separados por coma) de la configuración.</summary>
        public static string[] Revocados
        {
            get { return (ConfigurationManager.AppSettings["revocados"] ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries); }
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            Servidor.Iniciar();
            Console.WriteLine("Servicios de demostración en " + Servidor.Prefijo + " (Ctrl+C para terminar)");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
