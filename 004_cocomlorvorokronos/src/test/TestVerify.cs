/*
 * Checks time-stamp responses saved by the stamping methods. Each method reads a .tsr file from
 * test\resources\outputs, pairs it with the ASCII bytes of the stamped text, and passes both to
 * TimeStampVerify through TSAVerificationParameters. verifyStamp returns a ResponseTimeStamp whose
 * isExito flag decides the outcome. On failure, the first message and its code become the
 * Assert.Fail text, and a KronosException is reported through its message. The .tsr files must
 * already exist, so TestCertificado and TestSinAutenticacion have to run first.
 */
using NUnit.Framework;
using System;
using System.Text;
using System.IO;
using co.com.lorvoro.kronos.verify;
using co.com.lorvoro.kronos.response;
using co.com.lorvoro.kronos.exception;
using co.com.lorvoro.commons;

namespace co.com.lorvoro.kronos.test
{
    [TestFixture]
    public class TestVerify
    {
        /// <summary>
        /// Reads the SHA-1 certificate stamp and prints its time to the console; Console.Read waits
        /// for a character from standard input after each print.
        /// </summary>
        private static void Main()
        {
            // This text differs from the stamped "Hola mundo" only in the case of its last letter:
            // the tenth byte is 0x4F instead of 0x6F.
            string contenido = "Hola mundO";
            System.Text.ASCIIEncoding enc = new System.Text.ASCIIEncoding();

            byte[] bytesContent = enc.GetBytes(contenido);
            // ReadAllBytes throws if the stamping run has not produced this file. That exception
            // is not a KronosException, so it escapes the catch below.
            byte[] bytesTSR = File.ReadAllBytes(@"..\..\test\resources\outputs\certificadoSinHashSha1.tsr");
            // false marks bytesContent as the stamped document itself rather than a hash of it,
            // per the isHash field of TSAVerificationParameters.
            TSAVerificationParameters Parameters = new TSAVerificationParameters(bytesTSR, bytesContent, false);
            TimeStampVerify Client = new TimeStampVerify(Parameters);
            try
            {
                // A failed check can come back as a response with isExito false plus messages,
                // while a thrown KronosException is handled by the catch.
                ResponseTimeStamp tsrResponse = Client.verifyStamp();
                if (tsrResponse.isExito())
                {
                    // Only this routine prints the stamp time; the test methods below never
                    // inspect it.
                    Console.WriteLine(tsrResponse.getResponseTSR().TimeStamp);
                    Console.WriteLine("Milisegundos: " + tsrResponse.getResponseTSR().TimeStamp.Millisecond);
                    Console.Read();
                    Assert.True(true);
                }
                else 
                {
                    // Assert.Fail throws, so the loop stops at the first message and any further
                    // messages are never reported.
                    foreach (MessageResponse msg in tsrResponse.getMessageResponse()) 
                    {
                        Console.WriteLine(msg.getMensaje() + " " + msg.getCodigo());
                        Console.Read();
                        Assert.Fail(msg.getMensaje() + " " + msg.getCodigo());
                    }
                }
            }
            catch (KronosException ex)
            {
                Assert.Fail(ex.Message);
            }
        }
        [Test]
        public void certificadoSinHashSha256()
        {
            string contenido = "Hola mundo";
            System.Text.ASCIIEncoding enc = new System.Text.ASCIIEncoding();
           
            byte[] bytesContent = enc.GetBytes(contenido);
            // certificadoSinHashSha256 in TestCertificado writes this file, and the content bytes
            // are rebuilt from the same text so they match what was stamped.
            byte[] bytesTSR = File.ReadAllBytes(@"..\..\test\resources\outputs\certificadoSinHashSha256.tsr");
            // Both arrays are non-empty here (the content is 10 bytes), which satisfies the checks
            // in TSAVerificationParameters.validate that throw a T104 KronosException for null or
            // empty input.
            TSAVerificationParameters Parameters = new TSAVerificationParameters(bytesTSR, bytesContent, false);
            TimeStampVerify Client = new TimeStampVerify(Parameters);
            try
            {
                ResponseTimeStamp tsrResponse = Client.verifyStamp();
                // Assert.True(true) only records an assertion; whether the test passes is decided
                // by reaching this branch.
                if (tsrResponse.isExito())
                {
                    Assert.True(true);
                }
                else
                {
                    // If isExito is false but the message list is empty, the loop body never runs
                    // and the method ends without failing.
                    foreach (MessageResponse msg in tsrResponse.getMessageResponse())
                    {
                        Assert.Fail(msg.getMensaje() + " " + msg.getCodigo());
                    }
                }
            }
            catch (KronosException ex)
            {
                Assert.Fail(ex.Message);
            }
        }
        [Test]
        public void certificadoSinHashSha384()
        {
            string contenido = "Hola mundo";
            System.Text.ASCIIEncoding enc = new System.Text.ASCIIEncoding();

            byte[] bytesContent = enc.GetBytes(contenido);
            // Written by certificadoSinHashSha384 in TestCertificado.
            byte[] bytesTSR = File.ReadAllBytes(@"..\..\test\resources\outputs\certificadoSinHashSha384.tsr");
            TSAVerificationParameters Parameters = new TSAVerificationParameters(bytesTSR, bytesContent, false);
            TimeStampVerify Client = new TimeStampVerify(Parameters);
            try
            {
                ResponseTimeStamp tsrResponse = Client.verifyStamp();
                if (tsrResponse.isExito())
                {
                    Assert.True(true);
                }
                else
                {
                    foreach (MessageResponse msg in tsrResponse.getMessageResponse())
                    {
                        Assert.Fail(msg.getMensaje() + " " + msg.getCodigo());
                    }
                }
            }
            catch (KronosException ex)
            {
                Assert.Fail(ex.Message);
            }
        }

        [Test]
        public void certificadoSinHashSha512()
        {
            string contenido = "Hola mundo";
            System.Text.ASCIIEncoding enc = new System.Text.ASCIIEncoding();

            byte[] bytesContent = enc.GetBytes(contenido);
            // Written by certificadoSinHashSha512 in TestCertificado.
            byte[] bytesTSR = File.ReadAllBytes(@"..\..\test\resources\outputs\certificadoSinHashSha512.tsr");
            TSAVerificationParameters Parameters = new TSAVerificationParameters(bytesTSR, bytesContent, false);
            TimeStampVerify Client = new TimeStampVerify(Parameters);
            try
            {
                ResponseTimeStamp tsrResponse = Client.verifyStamp();
                if (tsrResponse.isExito())
                {
                    Assert.True(true);
                }
                else
                {
                    foreach (MessageResponse msg in tsrResponse.getMessageResponse())
                    {
                        Assert.Fail(msg.getMensaje() + " " + msg.getCodigo());
                    }
                }
            }
            catch (KronosException ex)
            {
                Assert.Fail(ex.Message);
            }
        }

        [Test]
        public void sinAutenticacionSinHashSha1()
        {
            string contenido = "Hola mundo";
            System.Text.ASCIIEncoding enc = new System.Text.ASCIIEncoding();

            byte[] bytesContent = enc.GetBytes(contenido);
            // Written by sinAutenticacionSinHashSha1 in TestSinAutenticacion; verification takes
            // no authentication object, however the stamp was requested.
            byte[] bytesTSR = File.ReadAllBytes(@"..\..\test\resources\outputs\sinAutenticacionSinHashSha1.tsr");
            TSAVerificationParameters Parameters = new TSAVerificationParameters(bytesTSR, bytesContent, false);
            TimeStampVerify Client = new TimeStampVerify(Parameters);
            try
            {
                ResponseTimeStamp tsrResponse = Client.verifyStamp();
                if (tsrResponse.isExito())
                {
                    Assert.True(true);
                }
                else
                {
                    foreach (MessageResponse msg in tsrResponse.getMessageResponse())
                    {
                        // Only the first message's text and code reach the failure report.
                        Assert.Fail(msg.getMensaje() + " " + msg.getCodigo());
                    }
                }
            }
            catch (KronosException ex)
            {
                Assert.Fail(ex.Message);
            }
        }
        [Test]
        public void sinAutenticacionSinHashSha256()
        {
            string contenido = "Hola mundo";
            System.Text.ASCIIEncoding enc = new System.Text.ASCIIEncoding();

            byte[] bytesContent = enc.GetBytes(contenido);
            // Written by sinAutenticacionSinHashSha256 in TestSinAutenticacion.
            byte[] bytesTSR = File.ReadAllBytes(@"..\..\test\resources\outputs\sinAutenticacionSinHashSha256.tsr");
            TSAVerificationParameters Parameters = new TSAVerificationParameters(bytesTSR, bytesContent, false);
            TimeStampVerify Client = new TimeStampVerify(Parameters);
            try
            {
                ResponseTimeStamp tsrResponse = Client.verifyStamp();
                if (tsrResponse.isExito())
                {
                    Assert.True(true);
                }
                else
                {
                    foreach (MessageResponse msg in tsrResponse.getMessageResponse())
                    {
                        Assert.Fail(msg.getMensaje() + " " + msg.getCodigo());
                    }
                }
            }
            catch (KronosException ex)
            {
                Assert.Fail(ex.Message);
            }
        }
        [Test]
        public void sinAutenticacionSinHashSha384()
        {
            string contenido = "Hola mundo";
            System.Text.ASCIIEncoding enc = new System.Text.ASCIIEncoding();

            byte[] bytesContent = enc.GetBytes(contenido);
            // Written by sinAutenticacionSinHashSha384 in TestSinAutenticacion.
            byte[] bytesTSR = File.ReadAllBytes(@"..\..\test\resources\outputs\sinAutenticacionSinHashSha384.tsr");
            TSAVerificationParameters Parameters = new TSAVerificationParameters(bytesTSR, bytesContent, false);
            TimeStampVerify Client = new TimeStampVerify(Parameters);
            try
            {
                ResponseTimeStamp tsrResponse = Client.verifyStamp();
                if (tsrResponse.isExito())
                {
                    Assert.True(true);
                }
                else
                {
                    foreach (MessageResponse msg in tsrResponse.getMessageResponse())
                    {
                        Assert.Fail(msg.getMensaje() + " " + msg.getCodigo());
                    }
                }
            }
            catch (KronosException ex)
            {
                Assert.Fail(ex.Message);
            }
        }

        [Test]
        public void sinAutenticacionSinHashSha512()
        {
            string contenido = "Hola mundo";
            System.Text.ASCIIEncoding enc = new System.Text.ASCIIEncoding();

            byte[] bytesContent = enc.GetBytes(contenido);
            // Written by sinAutenticacionSinHashSha512 in TestSinAutenticacion.
            byte[] bytesTSR = File.ReadAllBytes(@"..\..\test\resources\outputs\sinAutenticacionSinHashSha512.tsr");
            TSAVerificationParameters Parameters = new TSAVerificationParameters(bytesTSR, bytesContent, false);
            TimeStampVerify Client = new TimeStampVerify(Parameters);
            try
            {
                ResponseTimeStamp tsrResponse = Client.verifyStamp();
                if (tsrResponse.isExito())
                {
                    Assert.True(true);
                }
                else
                {
                    foreach (MessageResponse msg in tsrResponse.getMessageResponse())
                    {
                        Assert.Fail(msg.getMensaje() + " " + msg.getCodigo());
                    }
                }
            }
            catch (KronosException ex)
            {
                // Only KronosException is caught here; other exception types from verifyStamp
                // propagate, and NUnit reports them as errors.
                Assert.Fail(ex.Message);
            }
        }
    }
}
