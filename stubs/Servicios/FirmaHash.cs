// Stand-in: servicio JSON de firma de hash (appSettings endpointFirmaHashTX) al que TimeStampObject.signRequest
// envía la petición de estampa con TSACertiTokenAuthentication. Firma los bytes recibidos como CMS adjunto con la
// llave de demostración que guarda para el usuario (firmaHashUsuario, firmaHashClave) y el serial de ca/firmante.p12,
// y responde {code,title,data}.
using System;
using System.Configuration;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.X509.Store;

namespace Servicios
{
    public static class FirmaHash
    {
        public static void Atender(HttpListenerContext ctx)
        {
            JObject p = JObject.Parse(Encoding.UTF8.GetString(Servidor.Cuerpo(ctx)));
            AsymmetricKeyParameter llave;
            X509Certificate cert;
            Servidor.Cargar("firmante", out llave, out cert);
            object respuesta;
            if ((string)p["user"] != ConfigurationManager.AppSettings["firmaHashUsuario"] || (string)p["password"] != ConfigurationManager.AppSettings["firmaHashClave"]
                || !cert.SerialNumber.ToString(16).Equals((string)p["serialCertificate"], StringComparison.OrdinalIgnoreCase))
            {
                ctx.Response.StatusCode = 401;
                respuesta = new { code = 401, title = "Usuario, contraseña o certificado no válidos.", data = (string)null };
            }
            else
            {
                CmsSignedDataGenerator generador = new CmsSignedDataGenerator();
                generador.AddSigner(llave, cert, CmsSignedDataGenerator.DigestSha256);
                generador.AddCertificates(X509StoreFactory.Create("Certificate/Collection", new X509CollectionStoreParameters(new[] { cert })));
                CmsSignedData cms = generador.Generate(new CmsProcessableByteArray(Convert.FromBase64String((string)p["hash"])), true);
                respuesta = new { code = 200, title = "Firma exitosa.", data = Convert.ToBase64String(cms.GetEncoded()) };
            }
            Servidor.Responder(ctx, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(respuesta)), "application/json");
        }
    }
}
