/*
 * Requests a SHA-1 time stamp from the TSA stored under the tsaUsuario app setting, authenticating
 * with a user name and password through TSAUserPassAuthentication. It then checks that the
 * response reports SHA-1.
 */
using NUnit.Framework;
using System.Text;
using co.com.lorvoro.kronos.authentications;
using co.com.lorvoro.kronos.response;
using co.com.lorvoro.kronos.exception;
using co.com.lorvoro.kronos.verify;

namespace co.com.lorvoro.kronos.test
{
    [TestFixture]
    public class TestUserPass
    {
        [Test]
        public void userpassSinHashSha1()
        {
            string _tsaURL = System.Configuration.ConfigurationManager.AppSettings["tsaUsuario"];
            // Unlike the other stamping tests, this one passes the policy as an empty string.
            string _policy = "";

            string _hashAlgorithm = "SHA-1";
            TSAAuthentication authentication = new TSAUserPassAuthentication("<TSA_USER>", "<TSA_PASSWORD>");
            string contenido = "Hola mundo";

            System.Text.ASCIIEncoding enc = new System.Text.ASCIIEncoding();

            byte[] bytesContent = enc.GetBytes(contenido);

            TSAProperties Parameters = new TSAProperties(_tsaURL, _policy, bytesContent, false, _hashAlgorithm, authentication);
            TimeStampObject Client = new TimeStampObject(Parameters);

            try
            {
                // The response is only inspected, never written to disk, so this run leaves no
                // .tsr file for TestVerify.
                ResponseTimeStamp tsrStamp = Client.stampObject();
                Assert.AreEqual(tsrStamp.getResponseTSR().HashAlgorithm, "SHA-1");
            }
            catch (KronosException ex)
            {
                Assert.Fail(ex.Message);
            }
        }       
    }
}
