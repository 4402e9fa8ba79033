/*
 * Obtains an RFC 3161 time stamp for the configured bytes and wraps the answer. stampObject hashes
 * the data when needed and builds a request with a random nonce that asks for the TSA certificate.
 * It sends the request through GetTSAResponse, then parses the reply, checks it against the
 * request and checks its failure info. GetTSAResponse picks the transport by the concrete
 * authentication type: a Basic header for user and password, a local CMS signature from signTSQ
 * for certificates, or a signature fetched from a JSON service through signRequest and
 * SendRequest. getStampWSTimeStamp instead hands the bytes to a web service proxy.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Asn1.Cmp;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Security.Certificates;
using Org.BouncyCastle.Utilities;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.Tsp;
using co.com.lorvoro.kronos.authentications;
using co.com.lorvoro.kronos.response;
using co.com.lorvoro.kronos.exception;
using co.com.lorvoro.kronos.utils;
using System.Configuration;

using Newtonsoft.Json;
using DorraRen.WSTimeStamp;


namespace co.com.lorvoro.kronos
{
    [Serializable]     
    public class TimeStampObject
    {
        private TSAProperties properties;
       
        /// <summary>
        /// validate() runs before the field is assigned. The constructor therefore either throws,
        /// including a NullReferenceException for a null argument, or yields an object whose
        /// properties passed validation.
        /// </summary>
        public TimeStampObject(TSAProperties properties)
        {
            properties.validate();
            this.properties = properties;
        }

        public respuestaSolicitudToken getStampWSTimeStamp()
        {
            // The cast throws InvalidCastException unless the authentication is a
            // TSAWSTAuthentication. The stored bytes are sent as they are, whatever IsHash says,
            // and the service's answer object is returned as received.
            TSAWSTAuthentication ws = (TSAWSTAuthentication) properties.Authentication;
            WSTimeStampService service = new WSTimeStampService();
            service.Url = ws.UrlService;
            respuestaSolicitudToken response = null;            
            response = service.GenerarTokenEstampaTiempo(ws.Username, ws.Password, properties.getBytesToStamp());
            return response;
        }

        /**
         * Método que se encarga de realizarle la invocación al servicio TimeStamp
         * para generar una estampa de tiempo.
         * 
         * @return ResponseTimeStamp.java 
         * @throws KronosException Cuando ocurre algún error debido a mala configuración o error en la petición o en la respuesta.
         */
        public ResponseTimeStamp stampObject()
        {
            ResponseTimeStamp response = new ResponseTimeStamp();
            TimeStampRequestGenerator tsqGenerator = new TimeStampRequestGenerator();
            // Asks the TSA to put its signing certificate in the token, so the token carries the
            // certificate along with the time.
            tsqGenerator.SetCertReq(true);
            if (properties.PolicyOID != null && properties.PolicyOID.Length > 0)
            {
                tsqGenerator.SetReqPolicy(properties.PolicyOID);
            }

            // A random nonce of up to 64 bits, in the range 0 to 2^64-1. Validate below compares
            // the response with this request, so a reply carrying another nonce is rejected.
            BigInteger nonce = new BigInteger(64, new SecureRandom());

            if (properties.IsHash == false)
            {
                System.Security.Cryptography.HashAlgorithm digestAlgorithm = TimeStampConstants.getHasHAlgorithm(properties.TSAAlgorithm);
                try
                {
                    byte[] digest = digestAlgorithm.ComputeHash(properties.getBytesToStamp());
                    // The digest replaces the original bytes in the shared TSAProperties and
                    // IsHash becomes true. Calling stampObject again on the same properties
                    // therefore sends the same digest without hashing it a second time.
                    properties.setBytesToStamp(digest, true);
                }
                catch (NoSuchAlgorithmException aex)
                {
                    throw new KronosException(KronosException.getMessage("T112"));
                }
            }

            // The OID lookup is case-sensitive, while the hash lookup above upper-cases its input.
            // The algorithm name must match the TimeStampConstants spelling exactly, for example
            // "SHA-256", to pass this line.
            TimeStampRequest timeStampRequest = tsqGenerator.Generate(TimeStampConstants.getOIDAlgorithm(properties.TSAAlgorithm), properties.getBytesToStamp(), nonce);

            byte[] requestBytes = null;
            try
            {
                requestBytes = timeStampRequest.GetEncoded();
            }
            catch (IOException ioe)
            {
                throw new KronosException(KronosException.getMessage("T113") + " " + ioe.Message);
            }

            byte[] respBytes = GetTSAResponse(requestBytes);


            TimeStampResponse timeStampResponse = null;
            try
            {
                // Any parse error is replaced by the T114 message alone, without the underlying
                // cause.
                timeStampResponse = new TimeStampResponse(respBytes);
            }
            catch (Exception e)
            {
                throw new KronosException(KronosException.getMessage("T114"));
            }

            try
            {
                // Validate throws when the token does not match the request, for example on a
                // different nonce or message imprint. The library's reason is appended to T115.
                timeStampResponse.Validate(timeStampRequest);
            }
            catch (Exception e)
            {
                throw new KronosException(KronosException.getMessage("T115") + " " + e.Message);
            }

            PkiFailureInfo failure = timeStampResponse.GetFailInfo();
            // A missing failure info counts as 0, which equals TimeStampConstants.OK. Any other
            // value forms the message key by string concatenation, so a value of 4 looks up
            // "T1104".
            int value = (failure == null) ? 0 : failure.IntValue;
            if (value != TimeStampConstants.OK)
            {
                throw new KronosException(KronosException.getMessage("T110" + value));
            } else if (value == 65536)
            {
                throw new KronosException(KronosException.getMessage("T110" + value) + " "+ failure.GetString());
            }

            // Reached only when the failure value is 0. The parsed response is wrapped in a TSR
            // and the result is marked successful.
            response.setResponseTSR(new TSR(timeStampResponse));
            response.setExito(true);

            return response;
        }


       
        /// <summary>
        /// Posts the DER request to properties.Url and returns the raw response body. Each failure
        /// becomes a KronosException: T106 for a URL that cannot be used, T108 for write errors or
        /// a non-OK status, T109 for read errors, and the WebException message when GetResponse
        /// fails.
        /// </summary>
        protected byte[] GetTSAResponse(byte[] requestBytes)
        {
            HttpWebRequest tsaConnection = null;
            try
            {
                tsaConnection = (HttpWebRequest)WebRequest.Create(properties.Url);
            }
            catch(Exception e)
            {
                throw new KronosException(KronosException.getMessage("T106") + " " + properties.Url);
            }

            tsaConnection.ContentType = "application/timestamp-query";        
            tsaConnection.Method = "POST";     

            // The type checks use exact GetType equality, so only these concrete classes select a
            // branch, and a subclass falls through to the unsigned request. Credentials are joined
            // as user:password, encoded with the system default code page, then base64-encoded
            // into the Basic header.
            if(properties.Authentication.GetType().Equals(typeof(TSAUserPassAuthentication)))
            {
                TSAUserPassAuthentication authUser = (TSAUserPassAuthentication)properties.Authentication;
                String authorization = authUser.Username + ":" + authUser.Password;
                authorization = Convert.ToBase64String(Encoding.Default.GetBytes(authorization));
                tsaConnection.Headers["Authorization"] = "Basic " + authorization;
            }
           
            try
            {
                // Headers are all set before this call, because HttpWebRequest does not allow
                // header changes once the request stream is opened.
                Stream outp = tsaConnection.GetRequestStream();

                if (properties.Authentication.GetType().Equals(typeof(TSACertAuthentication)))
                {
                    TSACertAuthentication cert = (TSACertAuthentication)properties.Authentication;
                    byte[] signedRequest=signTSQ(requestBytes, cert);
                    outp.Write(signedRequest, 0, signedRequest.Length);
                }
                else if (properties.Authentication.GetType().Equals(typeof(TSACertiTokenAuthentication)))
                {
                    TSACertiTokenAuthentication certiAuthentication = (TSACertiTokenAuthentication)properties.Authentication;
                    byte[] signedRequest = signRequest(ref certiAuthentication, ref requestBytes);
                    outp.Write(signedRequest, 0, signedRequest.Length);
                }
                else
                {
                    outp.Write(requestBytes, 0, requestBytes.Length);
                }
                outp.Close();
                
            }
            catch(Exception e)
            {
                throw new KronosException(KronosException.getMessage("T108") + " " + properties.Url);
            }
           
            HttpWebResponse response = null;
            try
            {
                // HttpWebRequest throws WebException for error status codes, so most unsuccessful
                // replies end here rather than at the status check below.
                response = (HttpWebResponse)tsaConnection.GetResponse();
            }
            catch (WebException webEx)
            {
                throw new KronosException(webEx.Message); ;
            }

            if (response.StatusCode != HttpStatusCode.OK)
                throw new KronosException(KronosException.getMessage("T108") + " " + properties.Url);
            Stream inp = null;

            try
            {
                inp = response.GetResponseStream();

            }
            catch (IOException ex)
            {
                throw new KronosException(KronosException.getMessage("T109") + " " + ex.Message);
            }
            MemoryStream baos = new MemoryStream();
            byte[] buffer = new byte[1024];
            int bytesRead = 0;
            try
            {
                // Copies the body in 1024-byte chunks until Read returns 0, so replies of any
                // length are collected whole.
                while ((bytesRead = inp.Read(buffer, 0, buffer.Length)) > 0)
                {
                    baos.Write(buffer, 0, bytesRead);
                }
            }
            catch (IOException ioe)
            {
                throw new KronosException(KronosException.getMessage("T109") + " " + ioe.Message);
            }

            // El encabezado se lee antes de cerrar la respuesta
            string encoding = response.Headers["Content-Transfer-Encoding"];
            inp.Close();
            response.Close();

            byte[] respBytes = baos.ToArray();


            // The header comparison ignores case. When it says base64, the body is read as ASCII
            // base64 text and decoded back to the DER bytes before it is returned.
            if (encoding != null && System.util.Util.EqualsIgnoreCase(encoding, "base64"))
            {
                // RFC 3161 séptimo párrafo

                respBytes = Convert.FromBase64String(Encoding.ASCII.GetString(respBytes));
            }
            return respBytes;
        }

        

        /// <summary>
        /// Wraps the request in a CMS SignedData with the request embedded as content. Without a
        /// .NET certificate, it signs with BouncyCastle using the stored private key and a SHA-1
        /// digest. With one, it uses SignedCms, which needs the certificate's private key and adds
        /// no certificates because IncludeOption is None. Every failure is reported as T119 with
        /// the underlying message.
        /// </summary>
        public byte[] signTSQ(byte[] request, TSACertAuthentication cert)
        {
            if (cert.SSX509Certificate == null)
            {
                Org.BouncyCastle.X509.X509Certificate certificado = null;
                AsymmetricKeyParameter privateKey = cert.PrivateKey.Key;
                certificado = cert.Certificate;

                CmsSignedDataGenerator generator = new CmsSignedDataGenerator();
                generator.AddSigner(privateKey, certificado, CmsSignedDataGenerator.DigestSha1);

                CmsSignedData signedData = null;
                try
                {
                    signedData = generator.Generate(new CmsProcessableByteArray(request), true);
                }
                catch (Exception e)
                {
                    throw new KronosException(KronosException.getMessage("T119") + " " + e.Message);
                }

                try
                {
                    return signedData.GetEncoded();
                }
                catch (IOException ex)
                {
                    throw new KronosException(KronosException.getMessage("T119") + " " + ex.Message);
                }
            }
            else
            {
                X509Certificate2 certificate = cert.SSX509Certificate;
                CmsSigner cmsSigner = new CmsSigner(certificate);
                SignedCms signedCms = null;
                try
                {
                    signedCms = new SignedCms();
                    ContentInfo contentInfo = new ContentInfo(request);
                    // false means attached rather than detached content, so the TSA receives the
                    // request inside the signature.
                    signedCms = new SignedCms(contentInfo, false);
                }
                catch (Exception e)
                {
                    throw new KronosException(KronosException.getMessage("T119") + " " + e.Message);
                }

                try
                {
                    cmsSigner.IncludeOption = X509IncludeOption.None;
                    // With false as the second argument, Windows may show a prompt for key access.
                    // The encoded SignedCms becomes the HTTP body.
                    signedCms.ComputeSignature(cmsSigner, false);
                    return signedCms.Encode();

                }
                catch (FileNotFoundException ex)
                {
                    throw new KronosException(KronosException.getMessage("T119") + " " + ex.Message);
                }
                catch (CryptographicException ex)
                {
                    throw new KronosException(KronosException.getMessage("T119") + " " + ex.Message);
                }
                catch (ArgumentNullException ex)
                {
                    throw new KronosException(KronosException.getMessage("T119") + " " + ex.Message);
                }
                catch (InvalidOperationException ex)
                {
                    throw new KronosException(KronosException.getMessage("T119") + " " + ex.Message);
                }
                catch (NullReferenceException ex)
                {
                    throw new KronosException(KronosException.getMessage("T119") + " " + ex.Message);
                }
                catch (Exception e)
                {
                    throw new KronosException(KronosException.getMessage("T119") + " " + e.Message);
                }

            }
        }

        /// <summary>
        /// Uses the same SignedCms path as the certificate branch of the other overload, for
        /// callers that already hold an X509Certificate2.
        /// </summary>
        public byte[] signTSQ(byte[] request, X509Certificate2 certificate)
        {
            CmsSigner cmsSigner = new CmsSigner(certificate);
            SignedCms signedCms = null;
            try
            {
                signedCms = new SignedCms();
                ContentInfo contentInfo = new ContentInfo(request);
                signedCms = new SignedCms(contentInfo, false);
            }
            catch (Exception e)
            {
                throw new KronosException(KronosException.getMessage("T119") + " " + e.Message);
            }

            try
            {
                cmsSigner.IncludeOption = X509IncludeOption.None;                
                signedCms.ComputeSignature(cmsSigner, false);
                return signedCms.Encode();

            }
            catch (FileNotFoundException ex)
            {
                throw new KronosException(KronosException.getMessage("T119") + " " + ex.Message);
            }
            catch (CryptographicException ex)
            {
                throw new KronosException(KronosException.getMessage("T119") + " " + ex.Message);
            }
            catch (ArgumentNullException ex)
            {
                throw new KronosException(KronosException.getMessage("T119") + " " + ex.Message);
            }
            catch (InvalidOperationException ex)
            {
                throw new KronosException(KronosException.getMessage("T119") + " " + ex.Message);
            }
            catch (NullReferenceException ex)
            {
                throw new KronosException(KronosException.getMessage("T119") + " " + ex.Message);
            }
            catch (Exception e)
            {
                throw new KronosException(KronosException.getMessage("T119") + " " + e.Message);
            }
        }

        /// <summary>
        /// Delegates signing to a remote service. The credentials and certificate identifiers from
        /// the authentication object go into a JSON body, with the whole DER request base64-encoded
        /// in the hash field and one metadata entry typeHash=request. The reply's data field is
        /// base64-decoded and used as the signed request. Neither ref parameter is reassigned.
        /// </summary>
        public byte[] signRequest(ref TSACertiTokenAuthentication tsaCertiTokenAuthentication, ref byte[] bytesRequestToSign)
        {

            RequestMessage request = new RequestMessage();
            request.user = tsaCertiTokenAuthentication.user;
            request.password = tsaCertiTokenAuthentication.password;
            request.serialCertificate = tsaCertiTokenAuthentication.serialCertificate;
            request.issuer = tsaCertiTokenAuthentication.issuer;
            request.hash = Convert.ToBase64String(bytesRequestToSign);

            List<Metadata> ll = new List<Metadata>();
            Metadata m = new Metadata();
            m.key = "typeHash";
            m.value = "request";
            ll.Add(m);            
            request.metadata = ll;
            
            // Json.NET uses the member names as declared, so the service receives fields such as
            // serialCertificate, hash and metadata.
            string json = JsonConvert.SerializeObject(request);

            string response = this.SendRequest(json);

            Response r = JsonConvert.DeserializeObject<Response>(response);
            // A reply without data makes FromBase64String throw ArgumentNullException, which the
            // catch in GetTSAResponse turns into T108.
            return Convert.FromBase64String(r.data);

        }


        public string SendRequest(string postData)
        {
            
            // The endpoint comes from the appSettings key endpointFirmaHashTX. ContentLength is
            // set from the UTF-8 byte count before the request stream is opened.
            WebRequest req = WebRequest.Create(ConfigurationManager.AppSettings["endpointFirmaHashTX"]);            
            req.Method = "POST";
            req.ContentType = "application/json";

            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(postData);
            req.ContentLength = bytes.Length;
            Stream os = req.GetRequestStream();
            os.Write(bytes, 0, bytes.Length);
            os.Close();

            // Only reading the reply is inside this try, and the catch rethrows. When called from
            // GetTSAResponse, any such error surfaces as T108.
            try
            {
                WebResponse resp = req.GetResponse();
                os = resp.GetResponseStream();
                StreamReader sr = new System.IO.StreamReader(os);
                string response= sr.ReadToEnd();
                sr.Close();
                os.Close();
                resp.Close();
                return response;
            }
            catch(Exception e)
            {
                throw e;
            }
            


        }

        /// <summary>
        /// Shape of the JSON body built by signRequest. The lower-case member names become the JSON
        /// field names.
        /// </summary>
        class RequestMessage
        {
            public List<Metadata> metadata;
            public string user { get; set; }
            public string password { get; set; }
            public string serialCertificate { get; set; }
            public string issuer { get; set; }
            public string hash { get; set; }
        }

        class Metadata
        {
            public string key { get; set; }
            public string value { get; set; }
        }

        /// <summary>
        /// Shape of the signing service's JSON reply. signRequest reads only data, as base64 of the
        /// signed request.
        /// </summary>
        class Response
        {
            public int code { get; set; }
            public string title { get; set; }
            public string data { get; set; }
        }
    }
}
