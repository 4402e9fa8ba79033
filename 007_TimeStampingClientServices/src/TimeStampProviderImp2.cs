/*
 * Implements the time-stamp client: it hashes content, builds RFC 3161 requests, posts them to a
 * TSA over HTTP and checks the replies. The factory supplies configuration once through the
 * internal setters. The digest in hashManager is shared by all request-building calls, and the
 * keystore fields are needed only for signed sends. A request passes from generateStampRequest to
 * sendStampRequest, which can wrap it in CMS SignedData, then through sendAndRecieveTSA and
 * ReadToEnd for HTTP, and is decoded as a TSR. Verification rehashes content with the stamp's own
 * algorithm and returns an integer code, where 0 means success.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Tsp;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Tsp;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.Utilities;
using Org.BouncyCastle.X509.Store;

namespace TimeStampingClientServices
{
    internal class TimeStampProviderImp2 : TimeStampProvider
    {
        /// <summary>
        /// The keystore alias, entry and key are used to sign requests; they are set only when
        /// setKeystoreInfo loads a store.
        /// </summary>
        private string alias;
        private X509CertificateEntry entry;
        private string hashAlgorithm;
        /// <summary>
        /// This digest is created from the configured algorithm name; getHash resets and reuses it
        /// for every request.
        /// </summary>
        private IDigest hashManager;
        private AsymmetricKeyEntry key;
        private Pkcs12Store keystore;
        private string keystorePath;
        private string password;
        private String tsaUrl;
        private String userTsa;
        private String passTsa;

        /// <summary>
        /// Builds the request from the file's bytes and sends it, signed with the keystore key when
        /// signed is true.
        /// </summary>
        public TSR generateAndSendStampRequest(String filePath, Hashtable clientInfo, bool signed)
        {
            TSQ request = generateStampRequest(filePath, clientInfo);

            return sendStampRequest(request, signed);
        }

        public TSR generateAndSendStampRequest(Byte[] fileContent, Hashtable clientInfo, bool signed)
        {
            TSQ request = generateStampRequest(fileContent, clientInfo);

            return sendStampRequest(request, signed);
        }

        public TSQ generateStampRequest(String filePath, Hashtable clientInfo)
        {
            byte[] fileContent = readFileToByteArray(filePath);

            return generateStampRequest(fileContent, clientInfo);
        }

        public TSQ generateStampRequest(Byte[] fileContent, Hashtable clientInfo)
        {
            TSQ result;
            try
            {
                String hashAlgOid = TimeStampConstants.getOid(hashAlgorithm);

                if (fileContent == null)
                {
                    // This is thrown inside the try, so it reaches the caller wrapped in another
                    // TimeStampException with the same message.
                    throw new TimeStampException("File content cannot be null");
                }

                byte[] hash = getHash(fileContent);
                
                // clientInfo must be non-null. The Hashtable indexer yields null for missing keys,
                // so "reqPolicy" (an OID string) and "nonce" (a Bouncy Castle BigInteger) are
                // optional, but a value of another type fails the cast.
                String reqPolicy = (String) clientInfo["reqPolicy"];
                Org.BouncyCastle.Math.BigInteger nonce = (Org.BouncyCastle.Math.BigInteger) clientInfo["nonce"];
                
                bool certReq = false;
                if (clientInfo.ContainsKey("certReq"))
                {
                    // When present, "certReq" must hold a bool; when absent, no certificate is
                    // requested.
                    certReq = (bool) clientInfo["certReq"];
                }
                
                ICollection extensions = null;
                if (clientInfo.ContainsKey("extensions"))
                {
                    // Each element must be a TimeStampExtension; an empty collection produces no
                    // extensions field because of the IsEmpty check below.
                    extensions = (ICollection) clientInfo["extensions"];
                }

                //creamos el request
                MessageImprint imprint = new MessageImprint(new AlgorithmIdentifier(hashAlgOid), hash);

                DerObjectIdentifier reqPolicyObjectId = null;
                if (reqPolicy != null)
                {
                    // A string that is not a valid dotted OID throws here, and the catch turns
                    // that into a TimeStampException.
                    reqPolicyObjectId = new DerObjectIdentifier(reqPolicy); 
                }

                DerInteger nonceObject = null;
                if (nonce != null)
                {
                    nonceObject = new DerInteger(nonce);
                }

                DerBoolean certReqObject = null;
                if (certReq)
                {
                    certReqObject = DerBoolean.True; 
                }
                else
                {
                    certReqObject = DerBoolean.False; 
                }

                X509Extensions extensionsObject = null;
                if (extensions != null)
                {
                    X509ExtensionsGenerator extGen = new X509ExtensionsGenerator();

                    foreach(TimeStampExtension extension in extensions)
                    {
                        extGen.AddExtension(new DerObjectIdentifier(extension.getOid()), extension.isCritical(),
								extension.getValue());				
                    }

                    if (!extGen.IsEmpty)
                    {
                        extensionsObject = extGen.Generate();
                    }
                }
			
                // If we don't want to use the extensions, just put a null here.
                Org.BouncyCastle.Asn1.Tsp.TimeStampReq requestObject = new Org.BouncyCastle.Asn1.Tsp.TimeStampReq(
                                                                        imprint, reqPolicyObjectId,
                                                                        nonceObject, certReqObject,
                                                                        extensionsObject);

                //generamos el objeto request
                Org.BouncyCastle.Tsp.TimeStampRequest tsqOb = new TimeStampRequest(requestObject);

                // The request is encoded and then reparsed, so the returned TSQ caches exactly
                // what will be sent.
                TSQ requestTSQ = new TSQ(tsqOb.GetEncoded());

                result = requestTSQ;
            }
            catch (Exception ex)
            {
                // Every failure, including bad casts on clientInfo and digest errors, leaves as a
                // TimeStampException that keeps the original as InnerException.
                throw new TimeStampException(ex);
            }
            return result;
        }

        /// <summary>
        /// Follows the same steps as generateStampRequest, but the caller's bytes go into the
        /// imprint as given, with no length check against the configured algorithm.
        /// </summary>
        public TSQ generateStampRequestHash(Byte[] hashFileContent, Hashtable clientInfo)
        {
            TSQ result;
            try
            {
                String hashAlgOid = TimeStampConstants.getOid(hashAlgorithm);

                if (hashFileContent == null)
                {
                    throw new TimeStampException("File content cannot be null");
                }

                byte[] hash = hashFileContent;

                String reqPolicy = (String) clientInfo["reqPolicy"];
                Org.BouncyCastle.Math.BigInteger nonce = (Org.BouncyCastle.Math.BigInteger) clientInfo["nonce"];

                bool certReq = false;
                if (clientInfo.ContainsKey("certReq"))
                {
                    certReq = (bool) clientInfo["certReq"];
                }

                ICollection extensions = null;
                if (clientInfo.ContainsKey("extensions"))
                {
                    extensions = (ICollection) clientInfo["extensions"];
                }

                //creamos el request
                MessageImprint imprint = new MessageImprint(new AlgorithmIdentifier(hashAlgOid), hash);

                DerObjectIdentifier reqPolicyObjectId = null;
                if (reqPolicy != null)
                {
                    reqPolicyObjectId = new DerObjectIdentifier(reqPolicy);
                }

                DerInteger nonceObject = null;
                if (nonce != null)
                {
                    nonceObject = new DerInteger(nonce);
                }

                DerBoolean certReqObject = null;
                if (certReq)
                {
                    certReqObject = DerBoolean.True;
                }
                else
                {
                    certReqObject = DerBoolean.False;
                }

                X509Extensions extensionsObject = null;
                if (extensions != null)
                {
                    X509ExtensionsGenerator extGen = new X509ExtensionsGenerator();

                    foreach (TimeStampExtension extension in extensions)
                    {
                        extGen.AddExtension(new DerObjectIdentifier(extension.getOid()), extension.isCritical(),
                                            extension.getValue());
                    }

                    if (!extGen.IsEmpty)
                    {
                        extensionsObject = extGen.Generate();
                    }
                }

                // If we don't want to use the extensions, just put a null here.
                Org.BouncyCastle.Asn1.Tsp.TimeStampReq requestObject = new Org.BouncyCastle.Asn1.Tsp.TimeStampReq(
                                                                       imprint, reqPolicyObjectId,
                                                                       nonceObject, certReqObject,
                                                                       extensionsObject);

                //generamos el objeto request
                Org.BouncyCastle.Tsp.TimeStampRequest tsqOb = new TimeStampRequest(requestObject);

                TSQ requestTSQ = new TSQ(tsqOb.GetEncoded());

                result = requestTSQ;
            }
            catch (Exception ex)
            {
                throw new TimeStampException(ex);
            }
            return result;
        }
       
        /*
         * metodo que genera un arreglo de bytes con el hash del arreglo de
         * bytes recibido
         * byteArray - arreglo de bytes con el dato
         * retorna el hash del arreglo
         */

        public byte[] getHash(byte[] byteArray)
        {
            // The buffer is sized from the digest, for example 20 bytes for SHA-1 or 32 for
            // SHA-256. Reset clears any state left in the shared digest before the whole array is
            // hashed.
            byte[] result = new byte[hashManager.GetDigestSize()];
            hashManager.Reset();
            hashManager.BlockUpdate(byteArray, 0, byteArray.Length);
            hashManager.DoFinal(result, 0);

            return result;
        }

        private byte[] getHash(byte[] byteArray, String oid)
        {
            // A fresh digest is looked up by OID, so verification follows the algorithm named in
            // the stamp rather than the configured one.
            IDigest manager = DigestUtilities.GetDigest(new DerObjectIdentifier(oid));

            byte[] result = new byte[manager.GetDigestSize()];
            manager.Reset();
            manager.BlockUpdate(byteArray, 0, byteArray.Length);
            manager.DoFinal(result, 0);

            return result;
        }

        private static byte[] readFileToByteArray(String filePath)
        {
            // Returns the whole file content; File.OpenRead throws when the path does not exist.
            Stream tmpStream = new BufferedStream(File.OpenRead(filePath));
            int tmpIntLength = (int) tmpStream.Length;
            byte[] tmpByteRequest = new byte[tmpIntLength];
            tmpStream.Read(tmpByteRequest, 0, tmpIntLength);
            tmpStream.Close();

            return tmpByteRequest;
        }

        private byte[] sendAndRecieveTSA(byte[] outData)
        {
            // This fixed marker goes into the wrapping exception message; any HTTP or stream
            // failure reaches the caller as a plain Exception with the original as InnerException.
            string line = "a";
            try
            {
                return this.ReadToEnd(outData, tsaUrl, userTsa, passTsa);
            }
            catch (Exception ex)
            {
                throw new Exception("linea letras " + line, ex);
            }
        }

        private byte[] ReadToEnd(byte[] requestBytes, String tsaURL, String tsaUserName, String tsaPassword)
        {
            // Posts the DER request with the application/timestamp-query content type used for RFC
            // 3161 over HTTP.
            HttpWebRequest req = (HttpWebRequest) WebRequest.Create(tsaURL);
            req.ContentType = "application/timestamp-query"; 
            req.ContentLength = requestBytes.Length;
            req.Method = "POST";
            // Credentials are attached only for a non-empty user name; PreAuthenticate then lets
            // later requests send them without waiting for a challenge.
            if (tsaUserName != null && tsaUserName != "")
            {
                NetworkCredential myNetworkCredential = new NetworkCredential(tsaUserName, tsaPassword);

                req.Credentials = myNetworkCredential;
            }

            req.KeepAlive = true;
            // 60000 ms gives GetRequestStream and GetResponse up to 60 seconds each.
            req.Timeout = 60000;
            req.PreAuthenticate = true;

            Stream stOut = req.GetRequestStream();
            stOut.Write(requestBytes, 0, requestBytes.Length);
            stOut.Close();

            // A non-success HTTP status makes GetResponse throw a WebException, which
            // sendAndRecieveTSA wraps.
            WebResponse resp = req.GetResponse();
            Stream streamResponse = resp.GetResponseStream();

            byte[] buffer = new byte[4096];
            byte[] tsreply;
            MemoryStream tsms = new MemoryStream();
            int tsread;
            try
            {
                // Reads in 4096-byte chunks until Read returns 0; writing that final zero-length
                // chunk before the break adds nothing.
                while (true)
                {
                    tsread = streamResponse.Read(buffer, 0, buffer.Length);
                    tsms.Write(buffer, 0, tsread);
                    if (tsread == 0)
                        break;
                }
                // The bytes are returned as received; TSR decodes them and fails if they are not a
                // time-stamp response.
                tsreply = tsms.ToArray();
            }
            finally
            {
                if (tsms != null)
                    ((IDisposable)tsms).Dispose();
            }

            resp.Close();

            return tsreply;
        }

        public TSR sendStampRequest(TSQ request, bool signed)
        {
            byte[] tsq = null;
            // Unsigned requests go out as plain DER. Signed ones are wrapped in CMS SignedData
            // with the request embedded as content (the true argument), signed with the keystore
            // key and certificate using SHA-1.
            if (!signed)
            {
                tsq = request.GetDerEncoded();
            }
            else
            {
                if (keystore == null)
                {
                    // A signed send is refused when setKeystoreInfo loaded no store, for instance
                    // when the keystore info was null.
                    throw new TimeStampException("You cannot send signed request without setting up a valid keystore.");
                }
                
                CmsSignedDataGenerator cmsStampRequest = new CmsSignedDataGenerator();
                cmsStampRequest.AddSigner(key.Key, entry.Certificate, CmsSignedGenerator.DigestSha1);
                tsq = cmsStampRequest.Generate(new CmsProcessableByteArray(request.GetDerEncoded()), true).GetEncoded();
            }
            
            // The TSA's reply is decoded at once, so parse errors surface here as exceptions from
            // TSR.
            TSR responseTSA = new TSR(sendAndRecieveTSA(tsq));

            return responseTSA;
        }

        internal void setHashAlgorithm(string hashAlg)
        {
            // Normalises the name, so " SHA-256 " becomes "sha-256", for the digest lookup and for
            // the later OID lookup. A null name makes ToLower throw, and Bouncy Castle throws for
            // names it does not recognise.
            hashAlg = hashAlg.ToLower().Trim();
            hashManager = DigestUtilities.GetDigest(hashAlg);
            this.hashAlgorithm = hashAlg;
        }

        internal void setKeystoreInfo(Hashtable keystoreInfo)
        {
            // This progress marker goes into the wrapping exception and shows how far loading got:
            // "1" before the null check, "2" while checking keys, "3" while reading them, "4"
            // while opening the file, "5" while loading the store, and "6" after reading the
            // alias.
            string nl = "1";
            try
            {
                // A null map configures nothing, which leaves signed sends unavailable.
                if (keystoreInfo != null)
                {
                    nl = "2";
                    // The "path" and "password" keys must both be present. A null path skips
                    // loading, while a non-null path needs a non-null password for ToCharArray.
                    string[] requiredElements = new string[] {"path", "password"};

                    foreach (string element in requiredElements)
                    {
                        if (!keystoreInfo.ContainsKey(element))
                        {
                            throw new Exception("Keystore info does't contain entry:" + element);
                        }
                    }

                    nl = "3";
                    keystorePath = (string) keystoreInfo["path"];
                    password = (string) keystoreInfo["password"];

                    if (keystorePath != null)
                    {
                        nl = "4";
                        // The file stream is closed once the store has been read, so later lookups
                        // use only the in-memory store.
                        using (FileStream tsaFile = new FileStream(keystorePath, FileMode.Open))
                        {
                            nl = "5";
                            keystore = new Pkcs12Store(tsaFile, password.ToCharArray());

                            // "alias" is optional; when it is absent, the first alias the store
                            // enumerates is used, for example the single entry of a one-key
                            // PKCS#12 file.
                            alias = (string) keystoreInfo["alias"];
                            nl = "6";
                        }

                        if (alias == null)
                        {
                            IEnumerator en = keystore.Aliases.GetEnumerator();
                            en.MoveNext();
                            this.alias = (string) en.Current;
                        }

                        // The certificate and the private key come from the same alias;
                        // sendStampRequest reads both when signing.
                        entry = keystore.GetCertificate(alias);
                        key = keystore.GetKey(alias);
                    }
                }
            }
            catch (TimeStampException ex)
            {
                // Exceptions of this library pass through unchanged; anything else is wrapped with
                // the marker and the original as InnerException.
                throw ex;
            }
            catch (Exception ex)
            {
                throw new Exception("setKeystoreInfo line " + nl, ex);
            }
        }

        internal void setTsaUrl(string tsaUrl)
        {
            // A null URL is refused at configuration time, before any send.
            if (tsaUrl == null)
            {
                throw new TimeStampException("TSA URL cannot be null");
            }

            this.tsaUrl = tsaUrl;
        }

        internal void setUserTsa(string userTsa)
        {
            this.userTsa = userTsa;
        }

        internal void setPassTsa(string passTsa)
        {
            this.passTsa = passTsa;
        }

        public int verifyFileStamp(String filePath, TSR stamp, Hashtable additionalInfo)
        {
            byte[] fileContent = readFileToByteArray(filePath);

            return verifyFileStamp(fileContent, stamp, additionalInfo);
        }

        /// <summary>
        /// The file is hashed with the algorithm named in the stamp. A stamp without one, such as a
        /// rejected response, gives a null hash, which is never compared because verifyHashStamp
        /// returns 18 first for stamps that were not granted.
        /// </summary>
        public int verifyFileStamp(Byte[] fileContent, TSR stamp, Hashtable additionalInfo)
        {
            byte[] hash = stamp.GetHashAlgorithmOid() != null ? getHash(fileContent, stamp.GetHashAlgorithmOid()) : null;

            return verifyHashStamp(hash, stamp, additionalInfo);
        }

        /// <summary>
        /// Returns a numeric outcome: 0 for success, 18 for not granted, 1 for a digest mismatch,
        /// 21 for a signer revoked before the stamp time, 8 for a TspException, 7 for any other
        /// validation failure, and the remaining values for specific Bouncy Castle validation
        /// messages. additionalInfo must be non-null; it may hold "certificate" (a certificate file
        /// path), "timeStampReq" (a TSQ) and "crl" (a CRL file path).
        /// </summary>
        public int verifyHashStamp(Byte[] fileHash, TSR stamp, Hashtable additionalInfo)
        {
            int verify;
            try
            {
                if (stamp.GetStatus() != TSR.GRANTED && stamp.GetStatus() != TSR.GRANTED_WITH_MODS)
                {
                    return 18;
                }

                X509Certificate signerCert = null;
                
                // A certificate file given by the caller takes precedence over a certificate
                // attached to the response.
                if (additionalInfo.ContainsKey("certificate"))
                {
                    String certificate = (String) additionalInfo["certificate"];
                    X509CertificateParser parser = new X509CertificateParser();
                    using (Stream inStream = new FileStream(certificate, FileMode.Open))
                    {
                        signerCert = parser.ReadCertificate(inStream);
                    }
                }
                else
                {
                    //si el certificado del signer no lo envian como info adicional tiene que venir dentro de la respuesta
                    if (!stamp.IsCertificateAttached())
                    {
                        // This is thrown inside the outer try, so it reaches the caller as a
                        // TimeStampException rather than as a code.
                        throw new Exception("If certificate is not attached on response, certificate entry must be provided.");
                    }

                    signerCert = stamp.GetTSACertificate();
                }

                //verificamos el hash
                if (!Arrays.AreEqual(stamp.GetHashedMsg(), fileHash))
                {
                    return 1;
                }
                
                //verificamos los atrobutos de del tiempo
                //certificado certificado y firma
                try
                {
                    // Token validation runs before the request check, so a bad signature is
                    // reported even when the request would also mismatch.
                    stamp.ValidateToken(signerCert);

                    //nonce y msgImprint
                    if (additionalInfo.ContainsKey("timeStampReq"))
                    {
                        TSQ tsq = (TSQ) additionalInfo["timeStampReq"];
                        stamp.ValidateRequest(tsq);
                    }
                }
                catch (TspValidationException ex)
                {
                    // Bouncy Castle reports the cause only in the message text, so substrings
                    // select the code. This catch comes before TspException, which
                    // TspValidationException derives from, and text matching none of the
                    // substrings falls through to 7.
                    if (ex.Message.Contains("certificate hash does not match certID hash."))
                    {
                        return 2;
                    }
                    if (ex.Message.Contains("certificate serial number does not match certID for signature."))
                    {
                        return 3;
                    }
                    if (ex.Message.Contains("certificate name does not match certID for signature."))
                    {
                        return 4;
                    }
                    if (ex.Message.Contains("signature not created by certificate."))
                    {
                        return 5;
                    }
                    if (ex.Message.Contains("problem processing certificate:"))
                    {
                        return 6;
                    }
                    if (ex.Message.Contains("CMS exception:"))
                    {
                        return 9;
                    }
                    if (ex.Message.Contains("response contains wrong nonce value."))
                    {
                        return 16;
                    }
                    if (ex.Message.Contains("response for different message imprint digest."))
                    {
                        return 22;
                    }
                    if (ex.Message.Contains("response for different message imprint algorithm."))
                    {
                        return 12;
                    }
                    if (ex.Message.Contains("no signing certificate attribute present."))
                    {
                        return 20;
                    }
                    if (ex.Message.Contains("TSA policy wrong for request."))
                    {
                        return 13;
                    }
                    Console.WriteLine(ex);

                    return 7;
                }
                catch (TspException)
                {
                    return 8;
                }
                catch (Exception ex)
                {
                    // Any other failure, including a TimeStampException from ValidateToken or
                    // ValidateRequest, is logged and reported as 7.
                    Console.WriteLine(ex);
                    return 7;
                }

                //revision de crl
                if (additionalInfo.ContainsKey("crl"))
                {
                    // The CRL is checked only after the token has validated, and only when the
                    // caller supplies a CRL file path.
                    String crl = (String) additionalInfo["crl"];
                    X509CrlParser crlParser = new X509CrlParser();
                    X509Crl x509Crl;
                    using (Stream inStream = new FileStream(crl, FileMode.Open))
                    {
                        x509Crl = crlParser.ReadCrl(inStream);
                    }

                    if (x509Crl.IsRevoked(signerCert))
                    {
                        // Revocation counts only if it predates the stamp. GetTime returns local
                        // time, so it is converted back to UTC. A certificate revoked at 10:00 UTC
                        // fails a stamp made at 11:00 UTC with 21 but passes one made at 09:00
                        // UTC.
                        if (x509Crl.GetRevokedCertificate(signerCert.SerialNumber).RevocationDate < stamp.GetTime().ToUniversalTime())
                        {
                            return 21;
                        }
                    }
                }

                verify = 0;
            }
            catch (Exception ex)
            {
                // Failures outside the validation block, such as unreadable certificate or CRL
                // files, leave as a TimeStampException.
                throw new TimeStampException(ex);
            }
            return verify;
        }
    }
}
