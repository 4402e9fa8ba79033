/*
 * Exercises the time-stamping client against the stub TSA endpoints named in the app settings. It
 * covers requests built from bytes, a file path or a precomputed hash, and stamps obtained without
 * authentication, with a PKCS#12 signing store, or with a user name and password. The tests also
 * pin the integer results that verification returns for matching, altered, rejected and revoked
 * cases. Temporal records every temporary file in a per-fixture list, and the TearDown deletes
 * them after each test. Crl builds revocation lists signed with the intermediate key to drive the
 * revocation checks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using NUnit.Framework;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Servicios;
using TimeStampingClientServices;

namespace Libs.Tests
{
    /// <summary>TimeStampingClientServices contra la TSA de stubs/Servicios (/tsa, /tsa-basica, /tsa-firmada).</summary>
    [TestFixture]
    public class EstampadoTests
    {
        /// <summary>
        /// Fixed content stamped in every test; its SHA-256 is the hash that each request must
        /// carry.
        /// </summary>
        private static readonly byte[] Documento = Encoding.UTF8.GetBytes("documento a estampar");
        /// <summary>
        /// Reads an endpoint URL by key from the configuration file; a missing key yields null.
        /// </summary>
        private static string Url(string clave) { return ConfigurationManager.AppSettings[clave]; }
        /// <summary>
        /// Resolves a file name inside the stub server's CA folder, where the .p12 stores live.
        /// </summary>
        private static string Ca(string nombre) { return Path.Combine(Servidor.CarpetaCa, nombre); }
        /// <summary>
        /// Paths handed out during the current test; BorrarTemporales empties the list.
        /// </summary>
        private readonly List<string> temporales = new List<string>();

        /// <summary>Archivo temporal que se borra al terminar la prueba.</summary>
        private string Temporal()
        {
            // GetTempFileName already creates an empty file, so the path is recorded at once,
            // before the caller writes to it, to guarantee its deletion.
            temporales.Add(Path.GetTempFileName());
            return temporales[temporales.Count - 1];
        }

        [TearDown]
        public void BorrarTemporales()
        {
            // NUnit runs this after every test, including failed ones; clearing the list keeps the
            // next test from deleting the same paths again.
            temporales.ForEach(File.Delete);
            temporales.Clear();
        }

        /// <summary>
        /// Parameter table for requests: certReq asks the TSA to attach its certificate, and the
        /// nonce defaults to 42, which the tests read back and compare.
        /// </summary>
        private static Hashtable Cliente(bool certReq, long nonce = 42)
        {
            return new Hashtable { { TimeStampConstants.CERT_REQ, certReq }, { TimeStampConstants.NONCE, BigInteger.ValueOf(nonce) } };
        }

        private static Hashtable Almacen(string p12, string alias)
        {
            // Key store description for the factory; every store uses the same password, and the
            // alias key is left out when alias is null.
            Hashtable h = new Hashtable { { "path", Ca(p12) }, { "password", "1234" } };
            if (alias != null) h["alias"] = alias;
            return h;
        }

        [Test]
        public void PeticionDesdeBytesRutaYHash()
        {
            // Only hyphenated algorithm names are accepted; case does not matter, since "sha-256"
            // works elsewhere, but "sha256" below throws.
            TimeStampProvider p = TimeStampProviderFactory.createInstance(null, Url("tsaSinAutenticacion"), "SHA-256", null, null);
            string ruta = Temporal();
            File.WriteAllBytes(ruta, Documento);
            byte[] hash = SHA256.Create().ComputeHash(Documento);
            Hashtable cliente = Cliente(true);
            // The policy set on this shared table applies to all three requests built next.
            cliente[TimeStampConstants.REQ_POLICY] = "2.999.1";
            // Bytes, a file holding the same bytes, and a precomputed hash must all yield requests
            // with the same hash, algorithm, nonce and policy.
            foreach (TSQ tsq in new[] { p.generateStampRequest(Documento, cliente), p.generateStampRequest(ruta, cliente), p.generateStampRequestHash(hash, cliente) })
            {
                // Re-parses each request from its DER encoding, so the checks see what would be
                // sent.
                TSQ leida = new TSQ(tsq.GetDerEncoded());
                CollectionAssert.AreEqual(hash, leida.GetHashedMsg());
                // The standard object identifier of SHA-256.
                Assert.AreEqual("2.16.840.1.101.3.4.2.1", leida.GetHashAlgorithmOid());
                Assert.AreEqual(BigInteger.ValueOf(42), leida.GetNonce());
                Assert.AreEqual("2.999.1", leida.GetReqPolicy());
            }
            CollectionAssert.AreEqual(hash, p.getHash(Documento));
            Assert.Throws<TimeStampException>(() => TimeStampProviderFactory.createInstance(null, Url("tsaSinAutenticacion"), "sha256", null, null).generateStampRequest(Documento, cliente), "solo los nombres con guion");
            // The parameterless factory has no algorithm configured, so building a request throws.
            Assert.Throws<TimeStampException>(() => TimeStampProviderFactory.createInstance().generateStampRequest(Documento, cliente), "sin algoritmo no hay petición");
        }

        [Test]
        public void EstampaAbiertaYVerificacion()
        {
            // An empty user name with a null password still gets a granted stamp from the
            // unauthenticated endpoint.
            TimeStampProvider p = TimeStampProviderFactory.createInstance(null, Url("tsaSinAutenticacion"), "sha-256", "", null);
            TSQ tsq = p.generateStampRequest(Documento, Cliente(true));
            TSR tsr = p.sendStampRequest(tsq, false);
            Assert.AreEqual(TSR.GRANTED, tsr.GetStatus());
            Assert.IsTrue(tsr.IsCertificateAttached());
            StringAssert.Contains("Intermedia Demo", tsr.GetTsaName());
            X509Certificate certTsa;
            Servidor.Cargar("tsa", out _, out certTsa);
            // Matches the key carried in the response against the TSA certificate loaded from the
            // stub server.
            Assert.AreEqual(certTsa.GetPublicKey(), PublicKeyFactory.CreateKey(tsr.GetTsaPublicKey()), "la llave pública del certificado de la TSA");
            // GetTime is compared with local time, allowing two minutes either way.
            Assert.That(tsr.GetTime(), Is.EqualTo(DateTime.Now).Within(TimeSpan.FromMinutes(2)));
            // With an empty table, the matching document verifies to 0 using the certificate
            // attached to the response.
            Assert.AreEqual(0, p.verifyFileStamp(Documento, tsr, new Hashtable()));
            // Supplying the original request adds a comparison against it; the matching request
            // keeps the result at 0.
            Assert.AreEqual(0, p.verifyHashStamp(p.getHash(Documento), tsr, new Hashtable { { TimeStampConstants.TIME_STAMP_REQ, tsq } }));
            // A different document gives 1.
            Assert.AreEqual(1, p.verifyFileStamp(Encoding.UTF8.GetBytes("otro documento"), tsr, new Hashtable()));
            // A request with nonce 7 instead of 42 gives 16 although the document matches, so the
            // nonce is checked.
            Assert.AreEqual(16, p.verifyFileStamp(Documento, tsr, new Hashtable { { TimeStampConstants.TIME_STAMP_REQ, p.generateStampRequest(Documento, Cliente(true, 7)) } }));

            // TSR guardado y leído de un archivo; la verificación desde la ruta del documento.
            string doc = Temporal(), archivo = Temporal();
            File.WriteAllBytes(doc, Documento);
            // Writing and reading back must preserve the exact DER bytes, and the path and
            // byte-array constructors must agree on the serial number.
            tsr.StoreToFile(archivo);
            TSR leida = new TSR(archivo);
            CollectionAssert.AreEqual(tsr.GetDerEncoded(), leida.GetDerEncoded());
            Assert.AreEqual(tsr.GetSerialNumber(), new TSR(File.ReadAllBytes(archivo)).GetSerialNumber());
            Assert.AreEqual(0, p.verifyFileStamp(doc, leida, new Hashtable()));
            // Assert.Throws requires exactly Exception, not a subclass of it.
            Assert.Throws<Exception>(() => new TSR(Documento), "bytes que no son una respuesta");
        }

        [Test]
        public void EstampaFirmadaConAlmacen()
        {
            // The signing store with alias "firmante" is used for the request; this endpoint is
            // called with true, unlike the others.
            TimeStampProvider p = TimeStampProviderFactory.createInstance(Almacen("firmante.p12", "firmante"), Url("tsaCertificado"), "sha-256", null, null);
            TSR tsr = p.sendStampRequest(p.generateStampRequest(Documento, Cliente(true)), true);
            Assert.AreEqual(TSR.GRANTED, tsr.GetStatus());
            Assert.AreEqual(0, p.verifyFileStamp(Documento, tsr, new Hashtable()));

            // Un firmante que no emitió la CA intermedia: la TSA rechaza y la verificación da 18.
            p = TimeStampProviderFactory.createInstance(Almacen("raiz.p12", "raiz"), Url("tsaCertificado"), "sha-256", null, null);
            tsr = p.sendStampRequest(p.generateStampRequest(Documento, Cliente(true)), true);
            Assert.AreEqual(TSR.REJECTION, tsr.GetStatus());
            // A rejected response is not an exception: verifying it returns 18.
            Assert.AreEqual(18, p.verifyFileStamp(Documento, tsr, new Hashtable()));

            p = TimeStampProviderFactory.createInstance(null, Url("tsaCertificado"), "sha-256", null, null);
            // Without a key store, sending to the signed endpoint throws TimeStampException.
            Assert.Throws<TimeStampException>(() => p.sendStampRequest(p.generateStampRequest(Documento, Cliente(true)), true));
            Hashtable sinClave = new Hashtable { { "path", Ca("firmante.p12") } };
            // A store with no password fails already in the factory; the wrapped inner exception
            // names the password.
            Assert.That(() => TimeStampProviderFactory.createInstance(sinClave, Url("tsaCertificado"), "sha-256", null, null),
                Throws.Exception.With.InnerException.Message.Contains("password"));
        }

        [Test]
        public void EstampaConUsuarioYClave()
        {
            // Credentials come from the configuration, alongside the endpoint URLs.
            string usuario = ConfigurationManager.AppSettings["tsaNombreUsuario"], clave = ConfigurationManager.AppSettings["tsaClave"];
            TimeStampProvider p = TimeStampProviderFactory.createInstance(null, Url("tsaUsuario"), "sha-256", usuario, clave);
            TSR tsr = p.sendStampRequest(p.generateStampRequest(Documento, Cliente(true)), false);
            Assert.AreEqual(0, p.verifyFileStamp(Documento, tsr, new Hashtable()));

            p = TimeStampProviderFactory.createInstance(null, Url("tsaUsuario"), "sha-256", usuario, clave + "x");
            // Appending one character to the password must make the send fail.
            Assert.Throws<Exception>(() => p.sendStampRequest(p.generateStampRequest(Documento, Cliente(true)), false));
        }

        [Test]
        public void CertificadoEnArchivoYCrl()
        {
            TimeStampProvider p = TimeStampProviderFactory.createInstance(null, Url("tsaSinAutenticacion"), "sha-256", null, null);
            // Cliente(false) leaves certReq off, so the response carries no certificate.
            TSR tsr = p.sendStampRequest(p.generateStampRequest(Documento, Cliente(false)), false);
            Assert.IsFalse(tsr.IsCertificateAttached(), "sin certReq la TSA no adjunta su certificado");
            // With no attached certificate and none in the table, verification throws.
            Assert.Throws<TimeStampException>(() => p.verifyFileStamp(Documento, tsr, new Hashtable()));

            AsymmetricKeyParameter llave;
            X509Certificate tsa, ca;
            Servidor.Cargar("tsa", out _, out tsa);
            Servidor.Cargar("intermedia", out llave, out ca);
            string cer = Temporal();
            File.WriteAllBytes(cer, tsa.GetEncoded());
            // Supplying the TSA certificate by file path lets the same response verify to 0.
            Hashtable info = new Hashtable { { TimeStampConstants.CERTIFICATE, cer } };
            Assert.AreEqual(0, p.verifyFileStamp(Documento, tsr, info));

            // Revocado antes de la estampa: 21; revocado después: la estampa sigue buena.
            info[TimeStampConstants.CRL] = Crl(llave, ca, tsa.SerialNumber, DateTime.UtcNow.AddDays(-1));
            // A revocation one day ago predates the stamp, so the result is 21.
            Assert.AreEqual(21, p.verifyFileStamp(Documento, tsr, info));
            info[TimeStampConstants.CRL] = Crl(llave, ca, tsa.SerialNumber, DateTime.UtcNow.AddHours(-1)); // también fuera de UTC (TZ=America/Bogota)
            Assert.AreEqual(21, p.verifyFileStamp(Documento, tsr, info));
            TSR adjunto = p.sendStampRequest(p.generateStampRequest(Documento, Cliente(true)), false);
            // The CRL applies just as well when the certificate comes attached to the response.
            Assert.AreEqual(21, p.verifyFileStamp(Documento, adjunto, new Hashtable { { TimeStampConstants.CRL, info[TimeStampConstants.CRL] } }));
            info[TimeStampConstants.CRL] = Crl(llave, ca, tsa.SerialNumber, DateTime.UtcNow.AddDays(1));
            // A revocation dated tomorrow falls after the stamp time, so the stamp verifies to 0.
            Assert.AreEqual(0, p.verifyFileStamp(Documento, tsr, info));
        }

        /// <summary>
        /// Writes a CRL that names the intermediate as issuer and revokes one serial at the given
        /// date. Its validity spans two days either side of now, so only the revocation date
        /// decides the result. It returns a temporary path that is deleted at teardown.
        /// </summary>
        private string Crl(AsymmetricKeyParameter llave, X509Certificate ca, BigInteger serial, DateTime revocacion)
        {
            X509V2CrlGenerator gen = new X509V2CrlGenerator();
            gen.SetIssuerDN(ca.SubjectDN);
            gen.SetThisUpdate(DateTime.UtcNow.AddDays(-2));
            gen.SetNextUpdate(DateTime.UtcNow.AddDays(2));
            gen.AddCrlEntry(serial, revocacion, CrlReason.KeyCompromise);
            string ruta = Temporal();
            File.WriteAllBytes(ruta, gen.Generate(new Asn1SignatureFactory("SHA256WithRSA", llave)).GetEncoded());
            return ruta;
        }
    }
}
