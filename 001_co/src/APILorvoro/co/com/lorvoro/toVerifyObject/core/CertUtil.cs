using System.Configuration;
using System.Net;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.X509;

namespace APILorvoro.co.com.lorvoro.toVerifyObject.core
{
    /// <summary>
    /// Consulta del estado de un certificado en la CRL publicada por la CA.
    /// </summary>
    public class CertUtil
    {
        /// <summary>
        /// Descarga la CRL de la dirección del appSettings "urlCrl" e indica si el serial está en ella.
        /// </summary>
        /// <param name="serialNumber">Número de serie del certificado en hexadecimal</param>
        /// <returns>true si el certificado está revocado</returns>
        public static bool IsCertificateInCrl(string serialNumber)
        {
            using (WebClient client = new WebClient())
            {
                X509Crl crl = new X509CrlParser().ReadCrl(client.DownloadData(ConfigurationManager.AppSettings["urlCrl"]));
                return crl.GetRevokedCertificate(new BigInteger(serialNumber, 16)) != null;
            }
        }
    }
}
