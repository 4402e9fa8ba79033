/*
 * Unit tests for three helpers. They check that the Properties class parses and edits an X.500
 * name while keeping quoted values intact. They check the numeric codes and texts that file
 * loading and Base64 decoding raise on bad input. They also check how the project exception fills
 * placeholders in its message templates.
 */
using System.Security.Cryptography.X509Certificates;
using NUnit.Framework;
using Com.Lorvoro.Collections;
using Com.Lorvoro.DigitalSignature.Encoding;
using co.com.lorvoro.lorvoroException.core;
using co.com.lorvoro.lorvoroUtils.core;

namespace Co.Tests
{
    /// <summary>Properties, FileUtils y LorvoroException.</summary>
    public class UtilidadesTests
    {
        [Test]
        public void PropertiesRespetaComillas()
        {
            // The CN value contains a comma inside quotes. The assertion below shows it stays as
            // one value, with its quotes.
            Properties p = new Properties(new X500DistinguishedName("CN=\"Perez, Juan\", O=Lorvoro Demo, C=CO"));
            Assert.AreEqual("\"Perez, Juan\"", p["CN"]);
            // Lookup works both by plain string and by a Format key, and the two index the same
            // entries. The setter on the next line is read back through the string key.
            Assert.AreEqual("Lorvoro Demo", p[new Format("O")]);
            p[new Format("C")] = "PE";
            Assert.AreEqual("PE", p["C"]);
        }

        [Test]
        public void FileUtilsReportaCodigos()
        {
            // The path is under the test work directory and is never created, so loading it must
            // fail with code 12.
            LorvoroException e = Assert.Throws<LorvoroException>(() => FileUtils.loadFile(System.IO.Path.Combine(TestContext.CurrentContext.WorkDirectory, "no-existe.p7m")));
            Assert.AreEqual(12, e.ErrorCode);
            Assert.AreEqual("El archivo no existe.", e.ErrorDescription);
            // Text with '*' characters is not valid Base64, so decoding reports code 21.
            Assert.AreEqual(21, Assert.Throws<LorvoroException>(() => FileUtils.convertFromBase64String("no*es*base64")).ErrorCode);
        }

        [Test]
        public void LorvoroExceptionLlenaMarcadores()
        {
            // Code 1023 has a template with one placeholder, which the single argument fills. Code
            // 999 has no template.
            Assert.AreEqual("El firmante CN=Firmante Demo no es de confianza.", new LorvoroException(1023, new[] { "CN=Firmante Demo" }, null).ErrorDescription);
            // Un código sin texto no puede llenar sus marcadores: se informa con el código -1.
            Assert.AreEqual(-1, Assert.Throws<LorvoroException>(() => new LorvoroException(999, new[] { "x" }, null)).ErrorCode);
        }
    }
}
