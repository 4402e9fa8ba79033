using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.X509.Store;

namespace co.com.lorvoro.LargeCMS
{
    /// <summary>
    /// Firma CMS leída por flujo (CmsSignedDataParser), sin cargar el archivo firmado en memoria:
    /// verifica la firma de cada firmante y entrega sus certificados.
    /// </summary>
    public class SignedLargeCMS : IDisposable
    {
        private CmsSignedDataParser parser;
        private X509Certificate2Collection signerCertificates = new X509Certificate2Collection();

        /// <summary>
        /// Certificados de los firmantes cuya firma se verificó en Decode.
        /// </summary>
        public X509Certificate2Collection SignerCertificates
        {
            get
            {
                return signerCertificates;
            }
        }

        /// <summary>
        /// Decodifica la firma y verifica cada firmante contra el contenido firmado.
        /// </summary>
        /// <param name="content">Contenido firmado si la firma es separada; null si la firma lo contiene.</param>
        /// <param name="encoded">Flujo de la firma CMS.</param>
        /// <param name="decoded">Destino del contenido firmado; null para descartarlo.</param>
        public void Decode(Stream content, Stream encoded, Stream decoded)
        {
            parser = content == null ? new CmsSignedDataParser(encoded) : new CmsSignedDataParser(new CmsTypedStream(content), encoded);
            CmsTypedStream signedContent = parser.GetSignedContent();
            signedContent.ContentStream.CopyTo(decoded ?? Stream.Null);
            signedContent.ContentStream.Close();

            IX509Store certificates = parser.GetCertificates("Collection");
            foreach (SignerInformation signer in parser.GetSignerInfos().GetSigners())
            {
                foreach (Org.BouncyCastle.X509.X509Certificate certificate in certificates.GetMatches(signer.SignerID))
                {
                    if (!signer.Verify(certificate))
                        throw new CryptographicException("La firma de " + certificate.SubjectDN + " no es válida.");
                    signerCertificates.Add(new X509Certificate2(certificate.GetEncoded()));
                }
            }
        }

        public void Dispose()
        {
            if (parser != null)
                parser.Close();
        }
    }
}
