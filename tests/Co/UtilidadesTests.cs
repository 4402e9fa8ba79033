using System;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using NUnit.Framework;
using APILorvoro.InformacionFirmantes;
using Com.Lorvoro.Collections;
using Com.Lorvoro.DigitalSignature.Encoding;
using co.com.lorvoro.lorvoroException.core;
using co.com.lorvoro.lorvoroUtils.core;

namespace Co.Tests
{
    /// <summary>Properties, Path, FileUtils, LorvoroException y el cliente SOAP InformacionFirmantes.</summary>
    public class UtilidadesTests
    {
        [Test]
        public void PropertiesRespetaComillas()
        {
            Properties p = new Properties(new X500DistinguishedName("CN=\"Perez, Juan\", O=Lorvoro Demo, C=CO"));
            Assert.AreEqual("\"Perez, Juan\"", p["CN"]);
            Assert.AreEqual("Lorvoro Demo", p[new Format("O")]);
            p[new Format("C")] = "PE";
            Assert.AreEqual("PE", p["C"]);
        }

        [Test]
        public void RemoveExtensionQuitaLaUltima()
        {
            Assert.AreEqual("carpeta/documento.pdf", Com.Lorvoro.IO.Path.RemoveExtension("carpeta/documento.pdf.p7m"));
        }

        [Test]
        public void FileUtilsReportaCodigos()
        {
            LorvoroException e = Assert.Throws<LorvoroException>(() => FileUtils.loadFile(System.IO.Path.Combine(TestContext.CurrentContext.WorkDirectory, "no-existe.p7m")));
            Assert.AreEqual(12, e.ErrorCode);
            Assert.AreEqual("El archivo no existe.", e.ErrorDescription);
            Assert.AreEqual(21, Assert.Throws<LorvoroException>(() => FileUtils.convertFromBase64String("no*es*base64")).ErrorCode);
        }

        [Test]
        public void LorvoroExceptionLlenaMarcadores()
        {
            Assert.AreEqual("El firmante CN=Firmante Demo no es de confianza.", new LorvoroException(1023, new[] { "CN=Firmante Demo" }, null).ErrorDescription);
            // Un código sin texto no puede llenar sus marcadores: se informa con el código -1.
            Assert.AreEqual(-1, Assert.Throws<LorvoroException>(() => new LorvoroException(999, new[] { "x" }, null)).ErrorCode);
        }

        [Test]
        public void InformacionFirmantesEnviaSoapBienFormado()
        {
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)libre.LocalEndpoint).Port + "/";
            libre.Stop();
            HttpListener escucha = new HttpListener();
            escucha.Prefixes.Add(url);
            escucha.Start();
            Task<XmlDocument> recibido = Task.Run(() =>
            {
                HttpListenerContext ctx = escucha.GetContext();
                XmlDocument doc = new XmlDocument();
                doc.Load(ctx.Request.InputStream);
                StringAssert.Contains("http://tempuri.org/InformacionFirmantesM", ctx.Request.Headers["SOAPAction"]);
                byte[] r = Encoding.UTF8.GetBytes("<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><InformacionFirmantesMResponse xmlns=\"http://tempuri.org/\" /></soap:Body></soap:Envelope>");
                ctx.Response.ContentType = "text/xml; charset=utf-8";
                ctx.Response.OutputStream.Write(r, 0, r.Length);
                ctx.Response.Close();
                return doc;
            });
            try
            {
                new InformacionFirmantes { Url = url + "InformacionFirmantes.asmx" }.InformacionFirmantesM("1004", "CN=Intermedia Demo", "CN=Firmante Demo", new DateTime(2025, 1, 1), new DateTime(2045, 12, 31));
            }
            finally
            {
                escucha.Stop();
            }
            XmlNamespaceManager ns = new XmlNamespaceManager(recibido.Result.NameTable);
            ns.AddNamespace("s", "http://schemas.xmlsoap.org/soap/envelope/");
            ns.AddNamespace("t", "http://tempuri.org/");
            XmlNode m = recibido.Result.SelectSingleNode("/s:Envelope/s:Body/t:InformacionFirmantesM", ns);
            Assert.AreEqual("1004", m.SelectSingleNode("t:serial", ns).InnerText);
            Assert.AreEqual("CN=Firmante Demo", m.SelectSingleNode("t:subject", ns).InnerText);
            StringAssert.StartsWith("2045-12-31", m.SelectSingleNode("t:notAfter", ns).InnerText);
        }
    }
}
