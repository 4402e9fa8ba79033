/*
 * Tests of the signature verifier, the OCSP helper and the certificate checks, run against the
 * stub OCSP responder and CRL that the setup fixture installs. Signatures and certificates are
 * made on the fly through Demo, or through local generators that sign with the intermediate CA
 * key. Most cases pass the intermediate and root bytes as the trust anchors. Failures are checked
 * either as false results or as project exceptions with specific codes.
 */
using System;
using System.Text;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using NUnit.Framework;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Ocsp;
using Org.BouncyCastle.X509;
using co.com.lorvoro.lorvoroException.core;
using co.com.lorvoro.toVerifyObject.core;

namespace Co.Tests
{
    /// <summary>CMSAttachedVerifier, OcspUtils y CertUtil contra el OCSP y la CRL de stubs/Servicios.</summary>
    public class VerificacionTests
    {
        /// <summary>
        /// Captured once when the class loads, so every validity window in this class is relative
        /// to the same instant.
        /// </summary>
        private static readonly DateTime Hoy = DateTime.UtcNow;

        private static LorvoroException Falla(TestDelegate accion)
        {
            return Assert.Throws<LorvoroException>(accion);
        }

        /// <summary>Certificado firmado por la llave de la CA intermedia con el emisor y las entradas AIA dadas.</summary>
        private static Org.BouncyCastle.X509.X509Certificate Emitido(string emisor, params AccessDescription[] aia)
        {
            AsymmetricKeyParameter llave;
            Org.BouncyCastle.X509.X509Certificate ca;
            Servicios.Servidor.Cargar("intermedia", out llave, out ca);
            X509V3CertificateGenerator gen = new X509V3CertificateGenerator();
            gen.SetSerialNumber(BigInteger.ValueOf(0x2003));
            gen.SetIssuerDN(new X509Name(emisor));
            gen.SetSubjectDN(new X509Name("CN=Prueba"));
            gen.SetNotBefore(Hoy.AddDays(-1));
            gen.SetNotAfter(Hoy.AddDays(30));
            gen.SetPublicKey(ca.GetPublicKey());
            if (aia.Length > 0) gen.AddExtension(X509Extensions.AuthorityInfoAccess, false, new AuthorityInformationAccess(aia));
            return gen.Generate(new Asn1SignatureFactory("SHA256WithRSA", llave));
        }

        /// <summary>Respuesta OCSP good del firmante, firmada por la CA intermedia, con el thisUpdate dado.</summary>
        private static OcspResp RespuestaGood(DateTime thisUpdate)
        {
            AsymmetricKeyParameter llave;
            Org.BouncyCastle.X509.X509Certificate ca;
            Servicios.Servidor.Cargar("intermedia", out llave, out ca);
            BasicOcspRespGenerator gen = new BasicOcspRespGenerator(ca.GetPublicKey());
            gen.AddResponse(new CertificateID(CertificateID.HashSha1, ca, Demo.Cert("firmante").SerialNumber), CertificateStatus.Good, thisUpdate, thisUpdate.AddDays(1), null);
            return new OCSPRespGenerator().Generate(OcspRespStatus.Successful, gen.Generate(new Asn1SignatureFactory("SHA256WithRSA", llave), new[] { ca }, DateTime.UtcNow));
        }

        [Test]
        public void VerifyConsultaElOcsp()
        {
            // Each call builds a fresh attached signature. Only the signing identity differs
            // between the valid case and the revoked case.
            Assert.IsTrue(new CMSAttachedVerifier(Demo.Firmar(Demo.Contenido, "firmante")).verify(false, Demo.Intermedia, Demo.Raiz));
            Assert.IsFalse(new CMSAttachedVerifier(Demo.Firmar(Demo.Contenido, "revocado")).verify(false, Demo.Intermedia, Demo.Raiz));
            byte[] alterada = Demo.Firmar(Demo.Contenido, "firmante");
            // Finds the first occurrence of the content's ASCII text inside the attached CMS and
            // flips the low bit of its first byte. For example, 'C' (0x43) becomes 'B' (0x42), so
            // the digest no longer matches.
            alterada[Encoding.ASCII.GetString(alterada).IndexOf("Contenido de prueba")] ^= 1;
            Assert.IsFalse(new CMSAttachedVerifier(alterada).verify(false, Demo.Intermedia, Demo.Raiz));
        }

        [Test]
        public void VeificaOCSPSinRespuestaDecideLaCadena()
        {
            // r receives the outcome text by reference. It is reused across the calls below, each
            // of which overwrites it.
            string r = "";
            // Certificado sin dirección OCSP: la consulta va a la dirección fija de CMSAttachedVerifier, que aquí no
            // responde, y decide la cadena hasta la raíz confiable.
            Assert.IsTrue(CMSAttachedVerifier.VeificaOCSP(new X509Certificate2(Demo.Emitir("intermedia", 0x2000, Hoy.AddDays(-1), Hoy.AddDays(30)).GetEncoded()), Demo.Intermedia, Demo.Raiz, ref r));
            Assert.AreEqual("Verificación satisfactoria", r);
            // The validity window ended a day before Hoy, so the chain is rejected as expired even
            // though the issuer is trusted.
            Assert.IsFalse(CMSAttachedVerifier.VeificaOCSP(new X509Certificate2(Demo.Emitir("intermedia", 0x2001, Hoy.AddDays(-30), Hoy.AddDays(-1)).GetEncoded()), Demo.Intermedia, Demo.Raiz, ref r));
            Assert.AreEqual("El certificado se encuentra vencido", r);
            // Emisor ajeno a la CA: la cadena no llega a una raíz confiable.
            Assert.IsFalse(CMSAttachedVerifier.VeificaOCSP(new X509Certificate2(Demo.Emitir("firmante", 0x2002, Hoy.AddDays(-1), Hoy.AddDays(30)).GetEncoded()), Demo.Intermedia, Demo.Raiz, ref r));
        }

        [Test]
        public void CheckDetectaAlteracion()
        {
            byte[] firma = Demo.Firmar(Demo.Contenido, "firmante");
            Assert.IsTrue(CMSAttachedVerifier.Check(Convert.ToBase64String(firma)));
            // Scans for the first two content bytes, "Co", to find where the attached content
            // starts. It then flips one bit there before the signature is checked again.
            int i = 0;
            while (firma[i] != Demo.Contenido[0] || firma[i + 1] != Demo.Contenido[1]) i++;
            firma[i] ^= 1;
            Assert.IsFalse(CMSAttachedVerifier.Check(Convert.ToBase64String(firma)));
            Assert.IsFalse(CMSAttachedVerifier.Check("no es base64"));
        }

        [Test]
        public void CMSDetachedVerifierConArchivoCorrectoYOtro()
        {
            // Detached signature: the CMS holds no content, so it has to be supplied beside it.
            byte[] firma = Demo.Firmar(Demo.Contenido, "firmante", false);
            // An empty path is enough here, because the detached method receives its bytes
            // directly.
            CMSAttachedVerifier v = new CMSAttachedVerifier("");
            v.CMSDetachedVerifier(Demo.Contenido, firma);
            Assert.IsTrue(v.checkStructure());
            // The same signature over different bytes is parsed without error but fails the
            // structure check.
            v.CMSDetachedVerifier(new byte[] { 1, 2, 3 }, firma);
            Assert.IsFalse(v.checkStructure());
            // Plain content given where a CMS is expected is rejected with code 1028.
            Assert.AreEqual(1028, Falla(() => v.CMSDetachedVerifier(Demo.Contenido, Demo.Contenido)).ErrorCode);
        }

        [Test]
        public void ConfianzaDelFirmante()
        {
            CMSAttachedVerifier v = new CMSAttachedVerifier("");
            X509Certificate2 firmante = Demo.Cert2("firmante");
            // A matching thumbprint returns without throwing. A different certificate's thumbprint
            // gives 1023, and a null certificate gives 1024.
            v.verifySignerThumbprint(firmante, firmante.Thumbprint);
            LorvoroException e = Falla(() => v.verifySignerThumbprint(firmante, Demo.Cert2("revocado").Thumbprint));
            Assert.AreEqual(1023, e.ErrorCode);
            StringAssert.Contains("CN=Firmante Demo", e.ErrorDescription);
            Assert.AreEqual(1024, Falla(() => v.verifySignerThumbprint(null, "00")).ErrorCode);
            // El firmante no está en el almacén de raíces del usuario.
            Assert.AreEqual(1023, Falla(() => v.verifySignerMicrosoftStore(firmante, StoreName.Root)).ErrorCode);
            // Las dos listas de emisores aceptan los mismos, también AC SUB LORVORO.
            X509Certificate2 lorvoro = new X509Certificate2(Emitido("STREET=www.lorvoro.com, L=BOGOTA, ST=DISTRITO CAPITAL, C=CO, OU=NIT 830084433-7, O=LORVORO S.A, CN=AC SUB LORVORO").GetEncoded());
            // Both issuer checks are given the same certificate. The boolean check must return
            // true, and the other passes by not throwing.
            Assert.IsTrue(CMSAttachedVerifier.checkCertificateLorvoro(lorvoro));
            CMSAttachedVerifier.checkLorvoroCertificates(lorvoro);
        }

        [Test]
        public void VerifyCollSinFechasFalla()
        {
            CMSAttachedVerifier v = new CMSAttachedVerifier("");
            X509Certificate2Collection col = new X509Certificate2Collection(Demo.Cert2("firmante"));
            // An empty array of dates is rejected with code 1000 before any certificate is
            // evaluated.
            Assert.AreEqual(1000, Falla(() => v.verifyColl(col, new DateTime[0])).ErrorCode);
        }

        [Test]
        public void VerifyDesdeRutaPorFlujo()
        {
            // An 8 MB attached signature on disk, which the verifier reads from its path.
            string ruta = Demo.FirmarGrande("firmante");
            CMSAttachedVerifier v = new CMSAttachedVerifier(ruta);
            Assert.IsTrue(v.Verify(Demo.Intermedia, Demo.Raiz));
            // Subjects are available after Verify, and the first one is the signer's DN.
            StringAssert.Contains("CN=Firmante Demo", (string)v.GetSubjects()[0]);
            Assert.IsFalse(new CMSAttachedVerifier(Demo.FirmarGrande("revocado")).Verify(Demo.Intermedia, Demo.Raiz));
            // Un byte del contenido alterado: la firma ya no corresponde.
            byte[] datos = File.ReadAllBytes(ruta);
            // Starting at the middle of the file and moving to the next 'a' lands inside the 8 MB
            // of content, because the CMS framing is tiny by comparison. Changing it to 'b' alters
            // exactly one content byte.
            int i = datos.Length / 2;
            while (datos[i] != 'a') i++;
            datos[i] = (byte)'b';
            File.WriteAllBytes(ruta, datos);
            // The same verifier instance is reused on the rewritten file, and now reports code
            // 1002.
            Assert.AreEqual(1002, Falla(() => v.Verify(Demo.Intermedia, Demo.Raiz)).ErrorCode);
        }

        [Test]
        public void CreateFileYSujetoDesdeRuta()
        {
            string ruta = Demo.FirmarGrande("firmante");
            // Removes the ".p7m" suffix (4 characters) to get the plain file's path.
            string original = ruta.Substring(0, ruta.Length - 4);
            byte[] contenido = File.ReadAllBytes(original);
            // The plain file is deleted first, so CreateFile has to rebuild it from the CMS
            // content. Its bytes must match what was saved.
            File.Delete(original);
            CMSAttachedVerifier v = new CMSAttachedVerifier(ruta);
            Assert.AreEqual(original, v.CreateFile());
            CollectionAssert.AreEqual(contenido, File.ReadAllBytes(original));
            StringAssert.Contains("CN=Firmante Demo", v.GetSubject());
            Assert.AreEqual("Firmante Demo", v.GetDNValue("2.5.4.3"));
            // GetSubject y GetDNValue cierran el archivo: el contenido se extrae otra vez.
            Assert.AreEqual(original, v.CreateFile());
        }

        [Test]
        public void VeificaSoloOCSPDecideLaCrl()
        {
            string r = "";
            // The first argument is passed through as given. This case fails with the
            // revoked-in-CRL message.
            Assert.IsFalse(CMSAttachedVerifier.VeificaSoloOCSP("1005", Demo.Intermedia, ref r));
            Assert.AreEqual("Certificado En Crl(Revocado)", r);
            // r is reset so the next assertion shows that a successful call leaves it empty.
            r = "";
            Assert.IsTrue(CMSAttachedVerifier.VeificaSoloOCSP("1004", Demo.Intermedia, ref r));
            Assert.AreEqual("", r);
        }

        [Test]
        public void OcspUtilsConsultaElRespondedor()
        {
            OcspUtils u = new OcspUtils();
            var ca = Demo.Cert("intermedia");
            // The OCSP address is read from the "firmante" certificate's AIA extension and must
            // equal the stub responder's address.
            string url = u.GetOscpUrl(Demo.Cert("firmante"));
            Assert.AreEqual("http://127.0.0.1:8733/ocsp", url);
            // Each case sends a real request to the responder. A good certificate yields the
            // success text, and the revoked one yields "1".
            foreach (var caso in new[] { Tuple.Create("firmante", "Validacion Satisfactoria"), Tuple.Create("revocado", "1") })
            {
                var cert = Demo.Cert(caso.Item1);
                Assert.AreEqual(caso.Item2, u.ProcessOcspResponse(u.GenerateHttpRequest(u.GenerateOcspRequest(cert, ca), url), cert, ca));
            }
            BigInteger noEmitido = BigInteger.ValueOf(0x2000);
            // The serial-only overload is used with serial 0x2000. The responder's answer is
            // processed as "0".
            Assert.AreEqual("0", u.ProcessOcspResponse(u.GenerateHttpRequest(u.GenerateOcspRequest(noEmitido, ca), url), noEmitido, ca));
        }

        [Test]
        public void OcspUtilsRespuestaViejaYDireccion()
        {
            OcspUtils u = new OcspUtils();
            var ca = Demo.Cert("intermedia");
            var cert = Demo.Cert("firmante");
            // Two good responses that differ only in thisUpdate: one is current and one is an hour
            // old.
            OcspResp fresca = RespuestaGood(DateTime.UtcNow), vieja = RespuestaGood(DateTime.UtcNow.AddHours(-1));
            Assert.AreEqual("Validacion Satisfactoria", u.ProcessOcspResponse(fresca, cert, ca));
            Assert.AreEqual("Validacion Satisfactoria", u.ProcessOcspResponse(fresca, cert.SerialNumber, ca));
            // Una respuesta good de hace una hora no confirma el estado.
            Assert.AreEqual("0", u.ProcessOcspResponse(vieja, cert, ca));
            Assert.AreEqual("0", u.ProcessOcspResponse(vieja, cert.SerialNumber, ca));
            // La entrada CA Issuers va antes que la OCSP: la dirección es la del respondedor.
            var aia = Emitido("CN=Intermedia Demo", new AccessDescription(AccessDescription.IdADCAIssuers, new GeneralName(GeneralName.UniformResourceIdentifier, "http://127.0.0.1:8733/intermedia.cer")),
                new AccessDescription(AccessDescription.IdADOcsp, new GeneralName(GeneralName.UniformResourceIdentifier, "http://127.0.0.1:8733/ocsp")));
            Assert.AreEqual("http://127.0.0.1:8733/ocsp", u.GetOscpUrl(aia));
        }

        [Test]
        public void OcspUtilsErrores()
        {
            OcspUtils u = new OcspUtils();
            var ca = Demo.Cert("intermedia");
            // The root certificate has no OCSP entry, so the lookup returns null rather than
            // throwing.
            Assert.IsNull(u.GetOscpUrl(Demo.Cert("raiz")));
            // A path the stub does not serve makes the HTTP step throw OcspException.
            Assert.Throws<OcspException>(() => u.GenerateHttpRequest(u.GenerateOcspRequest(Demo.Cert("firmante"), ca), "http://127.0.0.1:8733/no-existe"));
            u.VerifyCertificates(Demo.Cert("firmante"), ca);
            // Same issuer as the valid case, but the validity ended yesterday. The message starts
            // with the expired text.
            var vencido = Demo.Emitir("intermedia", 0x2001, Hoy.AddDays(-30), Hoy.AddDays(-1));
            StringAssert.StartsWith("Alguno de los certificados ha exipirado", Assert.Throws<OcspException>(() => u.VerifyCertificates(vencido, ca)).Message);
        }
    }
}
