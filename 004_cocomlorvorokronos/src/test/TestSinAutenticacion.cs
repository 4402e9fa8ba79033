/*
 * Sends the same stamping request as the certificate tests, but to the TSA URL stored under the
 * tsaSinAutenticacion app setting, with a TSAWithoutAuthentication object in place of credentials.
 * It runs once for each of SHA-1, SHA-256, SHA-384 and SHA-512. Each method builds TSAProperties,
 * hands them to TimeStampObject and calls stampObject. It then writes the response to a .tsr file
 * named after the method and checks the algorithm the response reports. The matching verification
 * methods in TestVerify read these files, so they need this class to have run first.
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
    public class TestSinAutenticacion
    {
        [Test]
        public void sinAutenticacionSinHashSha1()
        {
            // A missing tsaSinAutenticacion key leaves this null, since AppSettings returns null
            // for unknown keys.
            string _tsaURL = System.Configuration.ConfigurationManager.AppSettings["tsaSinAutenticacion"];
            string _policy = "1.3.6.1.4.1.23267.60.1";
            string _hashAlgorithm = "SHA-1";
            // TSAWithoutAuthentication takes no constructor arguments, so no credential is
            // configured for this request.
            TSAAuthentication authentication = new TSAWithoutAuthentication();
            string contenido = "Hola mundo";

            System.Text.ASCIIEncoding enc = new System.Text.ASCIIEncoding();

            // ASCII encoding gives 10 bytes for the 10 characters of "Hola mundo"; TestVerify
            // rebuilds the same bytes to check the stamp.
            byte[] bytesContent = enc.GetBytes(contenido);

            TSAProperties Parameters = new TSAProperties(_tsaURL, _policy, bytesContent, false, _hashAlgorithm, authentication);
            // The client is created outside the try, so a KronosException thrown while building it
            // is not turned into Assert.Fail; NUnit reports it as an error instead.
            TimeStampObject Client = new TimeStampObject(Parameters);

            try
            {
                // stampObject contacts the TSA, and any KronosException it throws fails the test
                // with that exception's message.
                ResponseTimeStamp tsrStamp = Client.stampObject();
                // The output name must stay in step with the path read by
                // sinAutenticacionSinHashSha1 in TestVerify.
                File.WriteAllBytes(@"..\..\test\resources\outputs\sinAutenticacionSinHashSha1.tsr", tsrStamp.getResponseTSR().TSRStampResponse);
                // Only the reported hash algorithm is checked, not the stamp bytes or the time.
                Assert.AreEqual(tsrStamp.getResponseTSR().HashAlgorithm, "SHA-1");
            }
            catch (KronosException ex)
            {
                Assert.Fail(ex.Message);
            }
        }
        [Test]
        public void sinAutenticacionSinHashSha256()
        {
            string _tsaURL = System.Configuration.ConfigurationManager.AppSettings["tsaSinAutenticacion"];
            string _policy = "1.3.6.1.4.1.23267.60.1";
            string _hashAlgorithm = "SHA-256";
            TSAAuthentication authentication = new TSAWithoutAuthentication();
            string contenido = "Hola mundo";

            System.Text.ASCIIEncoding enc = new System.Text.ASCIIEncoding();

            byte[] bytesContent = enc.GetBytes(contenido);

            TSAProperties Parameters = new TSAProperties(_tsaURL, _policy, bytesContent, false, _hashAlgorithm, authentication);
            TimeStampObject Client = new TimeStampObject(Parameters);

            try
            {
                ResponseTimeStamp tsrStamp = Client.stampObject();
                // Same as the SHA-1 case apart from the algorithm name and the output file, which
                // TestVerify.sinAutenticacionSinHashSha256 reads.
                File.WriteAllBytes(@"..\..\test\resources\outputs\sinAutenticacionSinHashSha256.tsr", tsrStamp.getResponseTSR().TSRStampResponse);
                Assert.AreEqual(tsrStamp.getResponseTSR().HashAlgorithm, "SHA-256");
            }
            catch (KronosException ex)
            {
                Assert.Fail(ex.Message);
            }
        }
        [Test]
        public void sinAutenticacionSinHashSha384()
        {
            string _tsaURL = System.Configuration.ConfigurationManager.AppSettings["tsaSinAutenticacion"];
            string _policy = "1.3.6.1.4.1.23267.60.1";
            string _hashAlgorithm = "SHA-384";
            TSAAuthentication authentication = new TSAWithoutAuthentication();
            string contenido = "Hola mundo";

            System.Text.ASCIIEncoding enc = new System.Text.ASCIIEncoding();

            byte[] bytesContent = enc.GetBytes(contenido);

            TSAProperties Parameters = new TSAProperties(_tsaURL, _policy, bytesContent, false, _hashAlgorithm, authentication);
            TimeStampObject Client = new TimeStampObject(Parameters);

            try
            {
                ResponseTimeStamp tsrStamp = Client.stampObject();
                // Read back by TestVerify.sinAutenticacionSinHashSha384; the file is overwritten
                // on every run.
                File.WriteAllBytes(@"..\..\test\resources\outputs\sinAutenticacionSinHashSha384.tsr", tsrStamp.getResponseTSR().TSRStampResponse);
                Assert.AreEqual(tsrStamp.getResponseTSR().HashAlgorithm, "SHA-384");
            }
            catch (KronosException ex)
            {
                Assert.Fail(ex.Message);
            }
        }
        [Test]
        public void sinAutenticacionSinHashSha512()
        {
            string _tsaURL = System.Configuration.ConfigurationManager.AppSettings["tsaSinAutenticacion"];
            string _policy = "1.3.6.1.4.1.23267.60.1";
            string _hashAlgorithm = "SHA-512";
            TSAAuthentication authentication = new TSAWithoutAuthentication();
            string contenido = "Hola mundo";

            System.Text.ASCIIEncoding enc = new System.Text.ASCIIEncoding();

            byte[] bytesContent = enc.GetBytes(contenido);

            TSAProperties Parameters = new TSAProperties(_tsaURL, _policy, bytesContent, false, _hashAlgorithm, authentication);
            TimeStampObject Client = new TimeStampObject(Parameters);

            try
            {
                ResponseTimeStamp tsrStamp = Client.stampObject();
                // Read back by TestVerify.sinAutenticacionSinHashSha512.
                File.WriteAllBytes(@"..\..\test\resources\outputs\sinAutenticacionSinHashSha512.tsr", tsrStamp.getResponseTSR().TSRStampResponse);
                Assert.AreEqual(tsrStamp.getResponseTSR().HashAlgorithm, "SHA-512");
            }
            catch (KronosException ex)
            {
                Assert.Fail(ex.Message);
            }
        }
    }
}
