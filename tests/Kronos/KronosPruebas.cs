/*
 * Tests of the timestamping client. Requests are built with TimeStampObject using user/password,
 * PKCS#12, X509Certificate2, hash-service and SOAP authentication, sent to endpoints read from the
 * app configuration, and the replies are parsed into TSR objects. TimeStampVerify checks stamps
 * against a document, including ones signed by self-made TSA certificates with chosen validity.
 * Expected error texts are also read from configuration by code, so tests compare messages against
 * Ajuste rather than literals. A local HttpListener stands in for a TSA that answers in Base64.
 */
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web.Services.Protocols;
using NUnit.Framework;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Tsp;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.X509.Store;
using co.com.lorvoro.kronos.authentications;
using co.com.lorvoro.kronos.exception;
using co.com.lorvoro.kronos.response;
using co.com.lorvoro.kronos.utils;
using co.com.lorvoro.kronos.verify;
using DorraRen.WSTimeStamp;
using X509Certificate2 = System.Security.Cryptography.X509Certificates.X509Certificate2;

namespace co.com.lorvoro.kronos.pruebas
{
    /// <summary>
    /// Las formas de estampar de TimeStampObject y la verificación de TimeStampVerify contra stubs/Servicios.
    /// </summary>
    [TestFixture]
    public class KronosPruebas
    {
        private const string Certificado = "../../test/resources/certificates/NuevoEstampa.p12";
        private const string Clave = "<CERT_PASSWORD>";
        private static readonly byte[] Documento = Encoding.UTF8.GetBytes("Documento de prueba de kronos");

        /// <summary>
        /// Returns null when the key is missing from appSettings. A missing endpoint or message key
        /// therefore surfaces as a failed call or a failed assertion, not here.
        /// </summary>
        private static string Ajuste(string clave)
        {
            return ConfigurationManager.AppSettings[clave];
        }

        private static TSR Estampar(string url, TSAAuthentication autenticacion)
        {
            // Always stamps Documento with SHA-256 at the endpoint named by the config key. It
            // returns the parsed TSR from the response.
            return new TimeStampObject(new TSAProperties(Ajuste(url), null, Documento, false, "SHA-256", autenticacion)).stampObject().getResponseTSR();
        }

        private static void EsEstampaDelDocumento(TSR tsr)
        {
            // The stamp must cover this exact document: the message imprint equals SHA-256 of
            // Documento. It must also name the demo TSA.
            Assert.AreEqual(SHA256.Create().ComputeHash(Documento), tsr.HashedMsg);
            StringAssert.StartsWith("CN=TSA Demo", tsr.TsaName);
        }

        private static ResponseTimeStamp Verificar(byte[] tsr, byte[] documento)
        {
            // Builds the verifier with the stamp bytes and the original document, and runs
            // verification straight away.
            return new TimeStampVerify(new TSAVerificationParameters(tsr, documento, false)).verifyStamp();
        }

        /// <summary>Certificado autofirmado de TSA (uso extendido timeStamping) con la vigencia dada.</summary>
        private static X509Certificate CertificadoPropio(DateTime desde, DateTime hasta, out AsymmetricKeyParameter llave)
        {
            // A 1024-bit RSA key is generated on every call, so each certificate has a new key.
            RsaKeyPairGenerator generador = new RsaKeyPairGenerator();
            generador.Init(new KeyGenerationParameters(new SecureRandom(), 1024));
            AsymmetricCipherKeyPair par = generador.GenerateKeyPair();
            X509V3CertificateGenerator cert = new X509V3CertificateGenerator();
            X509Name nombre = new X509Name("CN=TSA Ajena");
            cert.SetSerialNumber(BigInteger.One);
            cert.SetIssuerDN(nombre);
            cert.SetSubjectDN(nombre);
            cert.SetNotBefore(desde);
            cert.SetNotAfter(hasta);
            cert.SetPublicKey(par.Public);
            // The critical timeStamping extended key usage makes the certificate acceptable as a
            // TSA signer by usage, even though nothing in the demo CA issued it.
            cert.AddExtension(X509Extensions.ExtendedKeyUsage, true, new ExtendedKeyUsage(KeyPurposeID.IdKPTimeStamping));
            llave = par.Private;
            return cert.Generate(new Asn1SignatureFactory("SHA256WithRSA", par.Private));
        }

        [Test]
        public void usuarioConContrasenaErrada()
        {
            // The username is the configured one and only the password is wrong. The client's
            // exception must carry the HTTP 401 status.
            KronosException ex = Assert.Throws<KronosException>(() => Estampar("tsaUsuario", new TSAUserPassAuthentication(Ajuste("tsaNombreUsuario"), "errada")));
            StringAssert.Contains("401", ex.Message);
        }

        [Test]
        public void certificadoDesdeAlmacenYDesdeX509Certificate2()
        {
            Pkcs12Store almacen = new Pkcs12Store(File.OpenRead(Certificado), Clave.ToCharArray());
            string alias = null;
            // The last alias that holds a key wins, and its certificate is attached separately on
            // the next lines.
            foreach (string a in almacen.Aliases) if (almacen.IsKeyEntry(a)) alias = a;
            TSACertAuthentication conAlmacen = new TSACertAuthentication(almacen, almacen.GetKey(alias));
            conAlmacen.Certificate = almacen.GetCertificate(alias).Certificate;
            TSAAuthentication[] autenticaciones =
            {
                conAlmacen,
                new TSACertAuthentication(new X509Certificate2(File.ReadAllBytes(Certificado), Clave))
            };
            // Both ways of providing the same PKCS#12 must yield a stamp of Documento from the
            // certificate endpoint.
            foreach (TSAAuthentication autenticacion in autenticaciones)
                EsEstampaDelDocumento(Estampar("tsaCertificado", autenticacion));

            // Un firmante que la TSA no conoce: rechaza con failInfo notAuthorized (T110 + 65536).
            AsymmetricKeyParameter llave;
            // Valid from yesterday to tomorrow, so the rejection below comes from the TSA not
            // knowing the signer, not from dates.
            X509Certificate ajeno = CertificadoPropio(DateTime.UtcNow.AddDays(-1), DateTime.UtcNow.AddDays(1), out llave);
            // No store is passed, only the key entry plus the certificate set by property.
            TSACertAuthentication ajena = new TSACertAuthentication(null, new AsymmetricKeyEntry(llave)) { Certificate = ajeno };
            KronosException ex = Assert.Throws<KronosException>(() => Estampar("tsaCertificado", ajena));
            Assert.AreEqual(Ajuste("T11065536"), ex.Message);
        }

        [Test]
        public void certiTokenFirmaLaPeticionEnElServicioDeHash()
        {
            string emisor = "CN=Intermedia Demo, O=Lorvoro Demo, C=CO";
            // The hash service signs the request with the configured credentials. With a wrong
            // password the same call must throw.
            EsEstampaDelDocumento(Estampar("tsaCertificado", new TSACertiTokenAuthentication(Ajuste("firmaHashUsuario"), Ajuste("firmaHashClave"), "1004", emisor)));
            Assert.Throws<KronosException>(() => Estampar("tsaCertificado", new TSACertiTokenAuthentication(Ajuste("firmaHashUsuario"), "errada", "1004", emisor)));
        }

        [Test]
        public void servicioWSTimeStamp()
        {
            // No algorithm is passed, yet the test below expects a SHA-256 imprint. The password
            // is the only thing that varies between calls.
            Func<string, respuestaSolicitudToken> pedir = clave => new TimeStampObject(new TSAProperties(Ajuste("urlWSTimeStamp"), null, Documento, false, null,
                new TSAWSTAuthentication(Ajuste("tsaNombreUsuario"), clave, null, null, Ajuste("urlWSTimeStamp")))).getStampWSTimeStamp();
            TimeStampToken token = new TimeStampToken(new CmsSignedData(pedir(Ajuste("tsaClave")).token));
            Assert.AreEqual(SHA256.Create().ComputeHash(Documento), token.TimeStampInfo.GetMessageImprintDigest());
            // Assert.Catch also accepts exceptions derived from SoapException. The server's fault
            // text must appear in the message.
            StringAssert.Contains("Usuario o contraseña no válidos", Assert.Catch<SoapException>(() => pedir("errada")).Message);
        }

        [Test]
        public void sinAlgoritmoSeEstampaConSha256()
        {
            // This constructor form gets its bytes later through setBytesToStamp. The loop
            // compares it with the form that receives them directly.
            TSAProperties sinBytes = new TSAProperties(Ajuste("tsaSinAutenticacion"), null, "", new TSAWithoutAuthentication());
            sinBytes.setBytesToStamp(Documento, false);
            // Both property sets leave the algorithm unset, and both must produce a SHA-256
            // imprint of Documento.
            foreach (TSAProperties propiedades in new[] { new TSAProperties(Ajuste("tsaSinAutenticacion"), null, Documento, false, null, new TSAWithoutAuthentication()), sinBytes })
                EsEstampaDelDocumento(new TimeStampObject(propiedades).stampObject().getResponseTSR());
        }

        [Test]
        public void respuestaEnBase64()
        {
            // Una TSA que responde en base64 y lo dice en Content-Transfer-Encoding.
            HttpListener tsa = new HttpListener();
            tsa.Prefixes.Add("http://127.0.0.1:8734/");
            tsa.Start();
            try
            {
                // Handles exactly one request. A second call to this listener during the test
                // would get no answer.
                tsa.BeginGetContext(r =>
                {
                    HttpListenerContext ctx = tsa.EndGetContext(r);
                    // The stub TSA stamps the received request. The DER response is then sent as
                    // ASCII Base64, and the header tells the client to decode it.
                    byte[] cuerpo = Encoding.ASCII.GetBytes(Convert.ToBase64String(Servicios.Tsa.Sellar(Servicios.Servidor.Cuerpo(ctx)).GetEncoded()));
                    ctx.Response.AddHeader("Content-Transfer-Encoding", "base64");
                    ctx.Response.Close(cuerpo, false);
                }, null);
                EsEstampaDelDocumento(new TimeStampObject(new TSAProperties("http://127.0.0.1:8734/", null, Documento, false, "SHA-256", new TSAWithoutAuthentication())).stampObject().getResponseTSR());
            }
            finally
            {
                // Closing in finally frees the port even when the stamping assertion fails.
                tsa.Close();
            }
        }

        [Test]
        public void estampaConLaCadenaDeLaTsa()
        {
            AsymmetricKeyParameter llave;
            X509Certificate tsa, intermedia, raiz;
            Servicios.Servidor.Cargar("tsa", out llave, out tsa);
            Servicios.Servidor.Cargar("intermedia", out _, out intermedia);
            Servicios.Servidor.Cargar("raiz", out _, out raiz);
            // The stamping certificate and key come from the "tsa" identity, with a SHA-256 digest
            // and a fixed policy OID.
            TimeStampTokenGenerator token = new TimeStampTokenGenerator(llave, tsa, TspAlgorithms.Sha256, "2.999.1");
            // The chain is put in with the leaf first, followed by the intermediate and the root.
            token.SetCertificates(X509StoreFactory.Create("Certificate/Collection", new X509CollectionStoreParameters(new[] { tsa, intermedia, raiz })));
            TimeStampRequestGenerator pide = new TimeStampRequestGenerator();
            // Asks for certificates in the reply, so the chain above is included in the token.
            pide.SetCertReq(true);
            TimeStampRequest peticion = pide.Generate(TspAlgorithms.Sha256, SHA256.Create().ComputeHash(Documento));
            TSR tsr = new TSR(new TimeStampResponseGenerator(token, TspAlgorithms.Allowed).Generate(peticion, BigInteger.One, DateTime.UtcNow).GetEncoded());
            // Los datos de la TSA son los del certificado de estampado, no los de la CA.
            EsEstampaDelDocumento(tsr);
            // The key bytes and algorithm OID that the TSR reports must be the leaf's, not those
            // of another certificate in the chain.
            Assert.AreEqual(tsa.CertificateStructure.SubjectPublicKeyInfo.PublicKeyData.GetBytes(), tsr.TsaPublicKey);
            Assert.AreEqual(tsa.CertificateStructure.SubjectPublicKeyInfo.AlgorithmID.Algorithm.Id, tsr.TsaKeyAlgorithm);
        }

        [Test]
        public void verificaEstampaDeOtroDocumento()
        {
            byte[] tsr = Estampar("tsaSinAutenticacion", new TSAWithoutAuthentication()).TSRStampResponse;
            // The real stamp is checked against different bytes. Verification reports failure with
            // code T001 instead of throwing.
            ResponseTimeStamp otro = Verificar(tsr, Encoding.UTF8.GetBytes("Otro documento"));
            Assert.IsFalse(otro.isExito());
            Assert.AreEqual("T001", otro.getMessageResponse().First.Value.getCodigo());
        }

        [Test]
        public void certificadoDeLaTsaNoVigenteEnLaEstampa()
        {
            // Builds a request for Documento and signs the reply with a new self-made TSA
            // certificate valid between the two times.
            Func<DateTime, DateTime, byte[]> estampa = (desde, hasta) =>
            {
                AsymmetricKeyParameter llave;
                X509Certificate cert = CertificadoPropio(desde, hasta, out llave);
                TimeStampRequestGenerator peticion = new TimeStampRequestGenerator();
                peticion.SetCertReq(true);
                byte[] tsq = peticion.Generate(TspAlgorithms.Sha256, SHA256.Create().ComputeHash(Documento)).GetEncoded();
                return Servicios.Tsa.Sellar(tsq, llave, cert).GetEncoded();
            };
            // The validity ended years before the stamp time. Verification returns failure with
            // code T003 and the configured T122 text.
            ResponseTimeStamp vencido = Verificar(estampa(new DateTime(2020, 1, 1), new DateTime(2021, 1, 1)), Documento);
            Assert.IsFalse(vencido.isExito());
            Assert.AreEqual("T003", vencido.getMessageResponse().First.Value.getCodigo());
            Assert.AreEqual(Ajuste("T122"), vencido.getMessageResponse().First.Value.getMensaje());

            // The validity starts tomorrow, so it has not begun when the stamp is made. Here
            // verification throws with the T123 text instead of returning a result.
            KronosException ex = Assert.Throws<KronosException>(() => Verificar(estampa(DateTime.UtcNow.AddDays(1), DateTime.UtcNow.AddDays(2)), Documento));
            Assert.AreEqual(Ajuste("T123"), ex.Message);
        }

        [Test]
        public void entradasVaciasOInvalidas()
        {
            string url = Ajuste("tsaSinAutenticacion");
            // Each entry pairs an invalid construction or validation with the config key of the
            // message it must start with.
            var casos = new (TestDelegate accion, string codigo)[]
            {
                (() => new TSAProperties(url, null, Documento, false, null, null).validate(), "T103"),
                (() => new TSAProperties(url, null, new byte[0], false, null, new TSAWithoutAuthentication()).validate(), "T103"),
                (() => new TSAProperties("", null, Documento, false, null, new TSAWithoutAuthentication()).validate(), "T103"),
                (() => new TSAUserPassAuthentication(null, null).validate(), "T101"),
                (() => new TSAWSTAuthentication(null, null, null, null, null).validate(), "T101"),
                (() => new TSACertAuthentication(new byte[0], "", null).validate(), "T101"),
                (() => new TSACertAuthentication(File.ReadAllBytes(Certificado), "errada", null).validate(), "T102"),
                (() => new TSACertAuthentication((Pkcs12Store)null, null).validate(), "T102"),
                (() => new TSACertAuthentication((X509Certificate2)null).validate(), "T102"),
                (() => new TimeStampVerify(new TSAVerificationParameters(new byte[0], Documento, false)), "T104"),
                (() => new TSR(Documento), "T114"),
            };
            foreach (var caso in casos)
                StringAssert.StartsWith(Ajuste(caso.codigo), Assert.Throws<KronosException>(caso.accion).Message);
            // This validation message is checked against a literal prefix, not a configured text.
            StringAssert.StartsWith("El usuario", Assert.Throws<KronosException>(() => new TSACertiTokenAuthentication("", "", "", "").validate()).Message);
        }

        [Test]
        public void nombresYOidsDeAlgoritmos()
        {
            Assert.AreEqual(TimeStampConstants.oidSHA256, TimeStampConstants.getOIDAlgorithm("SHA-256"));
            Assert.AreEqual("SHA-512", TimeStampConstants.getAlgorithm(TimeStampConstants.oidSHA512));
            // The name lookup ignores case, so lowercase "sha-384" returns a SHA384 instance.
            Assert.IsInstanceOf<SHA384>(TimeStampConstants.getHasHAlgorithm("sha-384"));
            TestDelegate[] desconocidos =
            {
                () => TimeStampConstants.getOIDAlgorithm("SHA-3"),
                () => TimeStampConstants.getHasHAlgorithm("SHA-3"),
                () => TimeStampConstants.getAlgorithm("1.2.3"),
            };
            // An unknown name or OID fails with the T105 text in all three lookups.
            foreach (TestDelegate d in desconocidos)
                StringAssert.StartsWith(Ajuste("T105"), Assert.Throws<KronosException>(d).Message);
        }
    }
}
