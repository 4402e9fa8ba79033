/*
 * Requests time stamps from the TSA whose URL is stored under the tsaCertificado app setting, once
 * per hash algorithm, authenticating with a .p12 certificate file. Each method ASCII-encodes the
 * same text and wraps the URL, policy, content, algorithm and authentication in TSAProperties. It
 * hands these to TimeStampObject, calls stampObject, and checks the algorithm the response
 * reports. The raw response bytes are saved as .tsr files under test\resources\outputs, and the
 * methods in TestVerify read those files back, so these must run before them.
 */
using NUnit.Framework;
using System.Text;
using co.com.lorvoro.kronos.authentications;
using System.IO;
using co.com.lorvoro.kronos.response;
using co.com.lorvoro.kronos.exception;
using co.com.lorvoro.kronos.verify;

namespace co.com.lorvoro.kronos.test
{
    [TestFixture]
    class TestCertificado
    {
        [Test]
        public void certificadoSinHashSha1()
        {
            // AppSettings returns null when the tsaCertificado key is missing from the
            // configuration file, so the URL then reaches TSAProperties as null.
            string _tsaURL = System.Configuration.ConfigurationManager.AppSettings["tsaCertificado"];
            string _policy = "1.3.6.1.4.1.23267.60.1";
            string _hashAlgorithm = "SHA-1";
            // The path is resolved from the process's current directory, two levels up. It is read
            // before the try block, so a missing certificate file raises an IO exception that
            // NUnit reports as an error rather than through Assert.Fail.
            TSAAuthentication authentication = new TSACertAuthentication(File.ReadAllBytes(@"..\..\test\resources\certificates\NuevoEstampa.p12"),"<CERT_PASSWORD>",null);
            string contenido = "Hola mundo";
            System.Text.ASCIIEncoding enc = new System.Text.ASCIIEncoding();

            // Every character of "Hola mundo" is in the ASCII range, so this yields 10 bytes, one
            // per character, and those bytes are what gets stamped.
            byte[] bytesContent = enc.GetBytes(contenido);

            TSAProperties Parameters = new TSAProperties(_tsaURL, _policy, bytesContent,false, _hashAlgorithm, authentication);

            try
            {
                // Here the client is built inside the try, so a KronosException from its
                // constructor also becomes an Assert.Fail carrying the exception message.
                TimeStampObject Client = new TimeStampObject(Parameters);
                ResponseTimeStamp tsrStamp = Client.stampObject();
                // WriteAllBytes replaces any file left by an earlier run; TestVerify.Main reads
                // this exact file name, so renaming it here breaks that routine.
                File.WriteAllBytes(@"..\..\test\resources\outputs\certificadoSinHashSha1.tsr", tsrStamp.getResponseTSR().TSRStampResponse);
                // The response reports the algorithm name it used, and it must equal the string
                // that was sent, here "SHA-1".
                Assert.AreEqual(tsrStamp.getResponseTSR().HashAlgorithm, "SHA-1");
            }
            catch (KronosException ex)
            {
                Assert.Fail(ex.Message);
            }
        }

        public void certificadoSinHashSha256()
        {
            string _tsaURL = System.Configuration.ConfigurationManager.AppSettings["tsaCertificado"];
            string _policy = "1.3.6.1.4.1.23267.60.1";
            string _hashAlgorithm = "SHA-256";
            // This method uses a different .p12 file and password from the SHA-1 method. It also
            // builds the client before the try, so a KronosException from the constructor is not
            // caught here.
            TSAAuthentication authentication = new TSACertAuthentication(File.ReadAllBytes(@"..\..\test\resources\certificates\CertDemoEstampa.p12"), "<DEMO_CERT_PASSWORD_ALT>", null);
            string contenido = "Hola mundo";

            System.Text.ASCIIEncoding enc = new System.Text.ASCIIEncoding();

            byte[] bytesContent = enc.GetBytes(contenido);

            TSAProperties Parameters = new TSAProperties(_tsaURL, _policy, bytesContent, false, _hashAlgorithm, authentication);
            TimeStampObject Client = new TimeStampObject(Parameters);

            try
            {
                ResponseTimeStamp tsrStamp = Client.stampObject();
                // TestVerify.certificadoSinHashSha256 reads this file, so the name must stay in
                // step with that path.
                File.WriteAllBytes(@"..\..\test\resources\outputs\certificadoSinHashSha256.tsr", tsrStamp.getResponseTSR().TSRStampResponse);
                Assert.AreEqual(tsrStamp.getResponseTSR().HashAlgorithm, "SHA-256");
            }
            catch (KronosException ex)
            {
                Assert.Fail(ex.Message);
            }
        }
        [Test]
        public void certificadoSinHashSha384()
        {
            string _tsaURL = System.Configuration.ConfigurationManager.AppSettings["tsaCertificado"];
            string _policy = "1.3.6.1.4.1.23267.60.1";
            string _hashAlgorithm = "SHA-384";
            TSAAuthentication authentication = new TSACertAuthentication(File.ReadAllBytes(@"..\..\test\resources\certificates\CertDemoEstampa.p12"), "<DEMO_CERT_PASSWORD>", null);
            string contenido = "Hola mundo";

            System.Text.ASCIIEncoding enc = new System.Text.ASCIIEncoding();

            byte[] bytesContent = enc.GetBytes(contenido);

            TSAProperties Parameters = new TSAProperties(_tsaURL, _policy, bytesContent, false, _hashAlgorithm, authentication);
            TimeStampObject Client = new TimeStampObject(Parameters);

            try
            {
                ResponseTimeStamp tsrStamp = Client.stampObject();
                File.WriteAllBytes(@"..\..\test\resources\outputs\certificadoSinHashSha384.tsr", tsrStamp.getResponseTSR().TSRStampResponse);
                Assert.AreEqual(tsrStamp.getResponseTSR().HashAlgorithm, "SHA-384");
            }
            catch (KronosException ex)
            {
                Assert.Fail(ex.Message);
            }
        }
        [Test]
        public void certificadoSinHashSha512()
        {
            string _tsaURL = System.Configuration.ConfigurationManager.AppSettings["tsaCertificado"];
            string _policy = "1.3.6.1.4.1.23267.60.1";
            string _hashAlgorithm = "SHA-512";
            TSAAuthentication authentication = new TSACertAuthentication(File.ReadAllBytes(@"..\..\test\resources\certificates\CertDemoEstampa.p12"), "<DEMO_CERT_PASSWORD>", null);
            string contenido = "Hola mundo";

            System.Text.ASCIIEncoding enc = new System.Text.ASCIIEncoding();

            byte[] bytesContent = enc.GetBytes(contenido);

            TSAProperties Parameters = new TSAProperties(_tsaURL, _policy, bytesContent, false,_hashAlgorithm, authentication);
            TimeStampObject Client = new TimeStampObject(Parameters);

            try
            {
                ResponseTimeStamp tsrStamp = Client.stampObject();
                File.WriteAllBytes(@"..\..\test\resources\outputs\certificadoSinHashSha512.tsr", tsrStamp.getResponseTSR().TSRStampResponse);
                Assert.AreEqual(tsrStamp.getResponseTSR().HashAlgorithm, "SHA-512");
            }
            catch (KronosException ex)
            {
                Assert.Fail(ex.Message);
            }
        }
    }
}
