/*
 * Downloads the intermediate and root CRLs from the configured URL and loads the signer and
 * intermediate certificates. It then checks which CRLs CrlClientCached returns for each
 * certificate, depending on which CRLs the client was built with.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using iTextSharpCert.text.pdf.security;
using NUnit.Framework;
using Org.BouncyCastle.X509;
using Servicios;

namespace Libs.Tests
{
    /// <summary>CrlClientCached con las CRL que publica stubs/Servicios (/crl de la intermedia, /crl/raiz.crl de la raíz).</summary>
    [TestFixture]
    public class CrlTests
    {
        [Test]
        public void CrlDelEmisor()
        {
            string url = ConfigurationManager.AppSettings["urlCrl"];
            X509Crl intermedia = new X509CrlParser().ReadCrl(new WebClient().DownloadData(url));
            X509Crl raiz = new X509CrlParser().ReadCrl(new WebClient().DownloadData(url + "/raiz.crl"));
            X509Certificate firmante, ca;
            Servidor.Cargar("firmante", out _, out firmante);
            Servidor.Cargar("intermedia", out _, out ca);

            // With only the intermediate CRL cached, the signer's lookup returns that CRL's exact
            // encoded bytes.
            CrlClientCached cliente = new CrlClientCached(new List<X509Crl> { intermedia });
            CollectionAssert.AreEqual(intermedia.GetEncoded(), cliente.GetEncoded(firmante, null));
            Assert.IsNull(cliente.GetEncoded(ca, null), "la intermedia la emite la raíz, cuya CRL no está");

            cliente = new CrlClientCached(new List<X509Crl> { raiz, intermedia });
            // Even with a URL supplied, the cached root CRL is expected back for the intermediate
            // certificate.
            CollectionAssert.AreEqual(raiz.GetEncoded(), cliente.GetEncoded(ca, url));
            // For the signer, GetEncoded1 is expected to yield both cached CRLs in constructor
            // order, root first.
            CollectionAssert.AreEqual(new[] { raiz.GetEncoded(), intermedia.GetEncoded() }, cliente.GetEncoded1(firmante, null).ToArray());
        }
    }
}
