/*
 * Test helpers for signing and certificates. A one-time setup fixture puts the demo root and
 * intermediate certificates, and their downloaded CRLs, into Mono's per-user stores, and a
 * teardown removes only what it added. The static Demo class loads demo PKCS#12 identities through
 * Servidor.Cargar, makes SHA-256 CMS signatures in memory or streamed to disk, and issues
 * short-lived test certificates. The setup needs the stub server behind Servidor.Prefijo to be up
 * before any test runs, because the CRLs are fetched from it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using NUnit.Framework;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.X509.Store;
using Servicios;
using X509Certificate = Org.BouncyCastle.X509.X509Certificate;

namespace Co.Tests
{
    /// <summary>
    /// Runs once around every test in the namespace. Preparar fills the stores and records undo
    /// actions in deshacer, and Limpiar replays those actions after all tests finish.
    /// </summary>
    [SetUpFixture]
    public class Preparacion
    {
        /// <summary>Lo que se agregó a los almacenes y no estaba: se quita al final.</summary>
        private readonly List<Action> deshacer = new List<Action>();

        /// <summary>
        /// The membership check must come before Import. After Import the certificate is always
        /// present, so checking afterwards would never record an undo, and the machine's store
        /// would keep the test certificate.
        /// </summary>
        private void Importar(Mono.Security.X509.X509Store almacen, Mono.Security.X509.X509Certificate certificado)
        {
            if (!almacen.Certificates.Contains(certificado))
                deshacer.Add(() => almacen.Remove(certificado));
            almacen.Import(certificado);
        }

        /// <summary>
        /// CRLs are matched by their raw DER bytes. An identical CRL that was already installed is
        /// left in place at teardown, and only a newly added one is removed.
        /// </summary>
        private void Importar(Mono.Security.X509.X509Store almacen, Mono.Security.X509.X509Crl crl)
        {
            if (!almacen.Crls.Cast<Mono.Security.X509.X509Crl>().Any(c => c.RawData.SequenceEqual(crl.RawData)))
                deshacer.Add(() => almacen.Remove(crl));
            almacen.Import(crl);
        }

        [OneTimeTearDown]
        public void Limpiar()
        {
            // Undo actions run in the order they were recorded. Each one removes a single
            // certificate or CRL that Preparar added.
            deshacer.ForEach(accion => accion());
        }

        [OneTimeSetUp]
        public void Preparar()
        {
            // Lo que el programa necesita bajo mono para confiar en la CA de demostración: la raíz y la intermedia en
            // los almacenes del usuario con las CRL de ambas (X509Chain revisa la revocación con ellas), y ambas en
            // new-certs/Trust, donde busca X509Certificate2.Verify (btls).
            Mono.Security.X509.X509Stores usuario = Mono.Security.X509.X509StoreManager.CurrentUser;
            // The Raiz and Intermedia properties re-read their files on every access, so these two
            // objects are the ones shared across the four imports below.
            Mono.Security.X509.X509Certificate raiz = new Mono.Security.X509.X509Certificate(Demo.Raiz), intermedia = new Mono.Security.X509.X509Certificate(Demo.Intermedia);
            Importar(usuario.TrustedRoot, raiz);
            Importar(usuario.IntermediateCA, intermedia);
            // The same certificates also go into the NewCurrentUser trusted store. The root and
            // the intermediate both land in TrustedRoot there, not in an intermediate store.
            Importar(Mono.Security.X509.X509StoreManager.NewCurrentUser.TrustedRoot, raiz);
            Importar(Mono.Security.X509.X509StoreManager.NewCurrentUser.TrustedRoot, intermedia);
            // Both CRLs are downloaded from the stub server and stored in IntermediateCA. If the
            // server is unreachable, DownloadData throws and the whole fixture fails.
            using (WebClient cliente = new WebClient())
                foreach (string crl in new[] { "crl", "crl/raiz.crl" })
                    Importar(usuario.IntermediateCA, new Mono.Security.X509.X509Crl(cliente.DownloadData(Servidor.Prefijo + crl)));
        }
    }

    /// <summary>Certificados de la CA de demostración (ca/) y firmas CMS hechas en el momento.</summary>
    static class Demo
    {
        /// <summary>
        /// UTF-8 bytes of an ASCII-only phrase. Tests rely on this when they search the signed
        /// output for the content's own bytes.
        /// </summary>
        public static readonly byte[] Contenido = Encoding.UTF8.GetBytes("Contenido de prueba firmado");

        /// <summary>
        /// A new array is read from disk on each access, so a caller that changes the bytes does
        /// not affect other callers.
        /// </summary>
        public static byte[] Intermedia { get { return File.ReadAllBytes(Path.Combine(Servidor.CarpetaCa, "intermedia.cer")); } }

        public static byte[] Raiz { get { return File.ReadAllBytes(Path.Combine(Servidor.CarpetaCa, "raiz.cer")); } }

        /// <summary>
        /// Loads the named identity and returns only its certificate; the private key is discarded.
        /// </summary>
        public static X509Certificate Cert(string p12)
        {
            AsymmetricKeyParameter llave;
            X509Certificate cert;
            Servidor.Cargar(p12, out llave, out cert);
            return cert;
        }

        /// <summary>
        /// Converts the certificate to a .NET X509Certificate2 through its DER encoding. The result
        /// holds no private key.
        /// </summary>
        public static X509Certificate2 Cert2(string p12)
        {
            return new X509Certificate2(Cert(p12).GetEncoded());
        }

        /// <summary>Firma CMS por flujo (SHA-256, con el certificado del firmante).</summary>
        public static void Firmar(Stream contenido, Stream salida, string p12, bool adjunta)
        {
            AsymmetricKeyParameter llave;
            X509Certificate cert;
            Servidor.Cargar(p12, out llave, out cert);
            // One signer with a SHA-256 digest. The signer's certificate is also embedded, so
            // verifiers can find it inside the CMS.
            CmsSignedDataStreamGenerator gen = new CmsSignedDataStreamGenerator();
            gen.AddSigner(llave, cert, CmsSignedGenerator.DigestSha256);
            gen.AddCertificates(X509StoreFactory.Create("Certificate/Collection", new X509CollectionStoreParameters(new[] { cert })));
            // Disposing the generator stream is what writes the signer info and closes the CMS
            // structure. Leaving the using block early would produce a truncated signature. When
            // adjunta is true the content is encapsulated; when false it is detached.
            using (Stream s = gen.Open(salida, adjunta))
                contenido.CopyTo(s);
        }

        /// <summary>
        /// Convenience overload: by default the content is attached. The result is the complete
        /// DER-encoded CMS.
        /// </summary>
        public static byte[] Firmar(byte[] contenido, string p12, bool adjunta = true)
        {
            MemoryStream salida = new MemoryStream();
            Firmar(new MemoryStream(contenido), salida, p12, adjunta);
            return salida.ToArray();
        }

        /// <summary>Archivo grande (8 MB de 'a') firmado por flujo en grandes/&lt;prueba&gt;-&lt;p12&gt;/documento.bin.p7m.</summary>
        public static string FirmarGrande(string p12)
        {
            // The folder name combines the current test's name with the identity name, so each
            // test and signer gets its own files.
            string carpeta = Path.Combine(TestContext.CurrentContext.WorkDirectory, "grandes", TestContext.CurrentContext.Test.Name + "-" + p12);
            Directory.CreateDirectory(carpeta);
            string original = Path.Combine(carpeta, "documento.bin");
            // The block is 1 << 20 = 1,048,576 bytes of 'a'. It is written 8 times, so the file is
            // 8,388,608 bytes.
            byte[] bloque = new byte[1 << 20];
            for (int i = 0; i < bloque.Length; i++) bloque[i] = (byte)'a';
            using (FileStream fs = File.Create(original))
                for (int i = 0; i < 8; i++) fs.Write(bloque, 0, bloque.Length);
            using (FileStream entrada = File.OpenRead(original))
            using (FileStream salida = File.Create(original + ".p7m"))
                Firmar(entrada, salida, p12, true);
            // The returned path is the original path plus ".p7m". Callers get back the original
            // path by dropping the last 4 characters.
            return original + ".p7m";
        }

        /// <summary>Certificado emitido en el momento con la llave pública del firmante de demostración.</summary>
        public static X509Certificate Emitir(string emisorP12, long serial, DateTime desde, DateTime hasta)
        {
            AsymmetricKeyParameter llave;
            X509Certificate emisor;
            // The issuer's private key signs the new certificate, and the issuer DN is copied from
            // the issuer's subject.
            Servidor.Cargar(emisorP12, out llave, out emisor);
            X509V3CertificateGenerator gen = new X509V3CertificateGenerator();
            gen.SetSerialNumber(BigInteger.ValueOf(serial));
            gen.SetIssuerDN(emisor.SubjectDN);
            // The serial appears in the subject, so certificates made with different serials have
            // different subjects.
            gen.SetSubjectDN(new X509Name("C=CO, O=Lorvoro Demo, CN=Prueba " + serial));
            gen.SetNotBefore(desde);
            gen.SetNotAfter(hasta);
            // The subject key is always the "firmante" identity's public key, whichever issuer is
            // chosen. Passing "firmante" as issuer therefore gives a self-issued certificate that
            // no trusted chain reaches.
            gen.SetPublicKey(Cert("firmante").GetPublicKey());
            return gen.Generate(new Asn1SignatureFactory("SHA256WithRSA", llave));
        }
    }
}
