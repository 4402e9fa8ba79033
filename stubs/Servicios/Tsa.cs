// Stand-in: autoridad de estampado de tiempo (TSA) RFC 3161 externa a la que apuntan kronos y los programas.
// Estampa con la llave de ca/tsa.p12 e incluye su certificado cuando la petición lo pide (certReq). Rutas: /tsa (abierta),
// /tsa-basica (usuario y contraseña Basic de la configuración) y /tsa-firmada (petición dentro de un CMS firmado).
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;
using Org.BouncyCastle.Asn1.Cmp;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Tsp;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.X509.Store;

namespace Servicios
{
    public static class Tsa
    {
        /// <summary>Política de la TSA cuando la petición no pide otra (arco 2.999 de ejemplos).</summary>
        private const string Politica = "2.999.1";

        public static void Abierta(HttpListenerContext ctx)
        {
            Responder(ctx, Sellar(Servidor.Cuerpo(ctx)));
        }

        /// <summary>Sin encabezado o con credenciales erradas responde 401 con el reto Basic.</summary>
        public static void Basica(HttpListenerContext ctx)
        {
            string auth = ctx.Request.Headers["Authorization"] ?? "";
            string[] par = auth.StartsWith("Basic ") ? Encoding.UTF8.GetString(Convert.FromBase64String(auth.Substring(6))).Split(new[] { ':' }, 2) : new string[0];
            if (par.Length == 2 && Autorizado(par[0], par[1])) Abierta(ctx);
            else
            {
                ctx.Response.StatusCode = 401;
                ctx.Response.AddHeader("WWW-Authenticate", "Basic realm=\"TSA\"");
            }
        }

        /// <summary>Usuario y contraseña de la configuración (tsaNombreUsuario, tsaClave).</summary>
        public static bool Autorizado(string usuario, string clave)
        {
            return usuario == ConfigurationManager.AppSettings["tsaNombreUsuario"] && clave == ConfigurationManager.AppSettings["tsaClave"];
        }

        /// <summary>
        /// El cuerpo es un CMS SignedData con la petición. El certificado del firmante se toma del CMS o, si no lo trae,
        /// de los certificados de ca/; debe verificar la firma, ser emitido por la CA intermedia y estar vigente.
        /// Si no, se rechaza con notAuthorized.
        /// </summary>
        public static void Firmada(HttpListenerContext ctx)
        {
            byte[] tsq;
            try
            {
                tsq = Contenido(new CmsSignedData(Servidor.Cuerpo(ctx)));
            }
            catch (Exception e)
            {
                Responder(ctx, Generador(null, null).GenerateFailResponse(PkiStatus.Rejection, PkiFailureInfo.NotAuthorized, e.Message));
                return;
            }
            Responder(ctx, Sellar(tsq));
        }

        private static byte[] Contenido(CmsSignedData cms)
        {
            X509Certificate ca;
            Servidor.Cargar("intermedia", out _, out ca);
            foreach (SignerInformation firmante in cms.GetSignerInfos().GetSigners())
            {
                X509Certificate cert = Certificado(cms, firmante.SignerID);
                cert.Verify(ca.GetPublicKey());
                cert.CheckValidity();
                if (firmante.Verify(cert)) return (byte[])cms.SignedContent.GetContent();
            }
            throw new CmsException("Firma no válida.");
        }

        private static X509Certificate Certificado(CmsSignedData cms, SignerID id)
        {
            foreach (X509Certificate c in cms.GetCertificates("Collection").GetMatches(id)) return c;
            foreach (string archivo in Directory.GetFiles(Servidor.CarpetaCa))
            {
                X509Certificate c;
                if (archivo.EndsWith(".p12")) Servidor.Cargar(Path.GetFileNameWithoutExtension(archivo), out _, out c);
                else c = new X509CertificateParser().ReadCertificate(File.ReadAllBytes(archivo));
                if (id.Match(c)) return c;
            }
            throw new CmsException("Firmante desconocido.");
        }

        /// <summary>
        /// Estampa la petición con la llave y el certificado dados (sin ellos, los de ca/tsa.p12); una petición
        /// ilegible se rechaza con badDataFormat.
        /// </summary>
        public static TimeStampResponse Sellar(byte[] tsq, AsymmetricKeyParameter llave = null, X509Certificate cert = null)
        {
            TimeStampResponseGenerator generador = Generador(llave, cert);
            TimeStampRequest peticion;
            try
            {
                peticion = new TimeStampRequest(tsq);
            }
            catch (Exception e)
            {
                return generador.GenerateFailResponse(PkiStatus.Rejection, PkiFailureInfo.BadDataFormat, e.Message);
            }
            return generador.Generate(peticion, new BigInteger(64, new SecureRandom()), DateTime.UtcNow);
        }

        private static TimeStampResponseGenerator Generador(AsymmetricKeyParameter llave, X509Certificate cert)
        {
            if (llave == null) Servidor.Cargar("tsa", out llave, out cert);
            TimeStampTokenGenerator token = new TimeStampTokenGenerator(llave, cert, TspAlgorithms.Sha256, Politica);
            token.SetCertificates(X509StoreFactory.Create("Certificate/Collection", new X509CollectionStoreParameters(new[] { cert })));
            return new TimeStampResponseGenerator(token, TspAlgorithms.Allowed);
        }

        private static void Responder(HttpListenerContext ctx, TimeStampResponse respuesta)
        {
            Servidor.Responder(ctx, respuesta.GetEncoded(), "application/timestamp-reply");
        }
    }
}
