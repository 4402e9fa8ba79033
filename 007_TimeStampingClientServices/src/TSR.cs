/*
 * Decodes a time-stamp response, from bytes or from a file, once at construction and exposes its
 * fields through getters. decode parses the bytes with Bouncy Castle's TimeStampResponse, maps the
 * PKI status to text, and then takes one of two branches. For a granted response it copies the
 * token's details and picks out the TSA certificate; otherwise it turns the failure bits into a
 * readable list. The parsed response is kept so the object can re-encode itself, be written to
 * disk, and be checked against a request or a signer certificate, and both checks refuse responses
 * that were not granted.
 */
using System;
using System.IO;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cmp;
using Org.BouncyCastle.Asn1.Tsp;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Tsp;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.X509.Store;

namespace TimeStampingClientServices
{
    public class TSR
    {
        /// <summary>
        /// Status values are taken from Bouncy Castle's PkiStatus so they can serve as switch
        /// labels and be compared with GetStatus; verifyHashStamp treats only GRANTED and
        /// GRANTED_WITH_MODS as usable.
        /// </summary>
        public const int GRANTED = (int)PkiStatus.Granted;
        public const int GRANTED_WITH_MODS = (int)PkiStatus.GrantedWithMods;
        public const int REJECTION = (int)PkiStatus.Rejection;
        public const int REVOCATION_NOTIFICATION = (int)PkiStatus.RevocationNotification;
        public const int REVOCATION_WARNING = (int)PkiStatus.RevocationWarning;
        public const int WAITING = (int)PkiStatus.Waiting;

        /// <summary>
        /// The accuracy parts stay 0 when the token carries no accuracy field or the response was
        /// not granted.
        /// </summary>
        private int accuracyMicros;
        private int accuracyMillis;
        private int accuracySeconds;
        /// <summary>
        /// failCode is the bit mask from the response's fail info and failInfo its comma-separated
        /// text; a granted response leaves failCode at 0 and gets the text "No Failure".
        /// </summary>
        private int failCode;
        private string failInfo;
        private string hashAlgorithmOid;
        private byte[] hashedMsg;
        private Org.BouncyCastle.Math.BigInteger nonce;
        private bool ordering;
        private string policyId;
        private Org.BouncyCastle.Math.BigInteger serialNumber;
        private int status;
        private string statusDesc;
        private string statusString;
        private DateTime time;
        private X509Certificate tsaCertificate;
        private string tsaKeyAlgorithm;
        private string tsaName;
        /// <summary>
        /// Holds the signer's authority key identifier until a time-stamping certificate is found,
        /// and then that certificate's encoded public key info.
        /// </summary>
        private byte[] tsaPublicKey;
        private TimeStampResponse tsr;

        public TSR(byte[] asn)
        {
            // -1 marks an undecoded status; decode overwrites it with the response's PKI status.
            status = -1;
            decode(asn);
        }

        public TSR(string respPath)
        {
            status = -1;
            // FileMode.Open requires the file to exist; its whole content is read and decoded the
            // same way as in the byte-array constructor.
            Stream tmpStream = new FileStream(respPath, FileMode.Open);
            int tmpIntLength = (int) tmpStream.Length;
            byte[] tmpByteRequest = new byte[tmpIntLength];
            tmpStream.Read(tmpByteRequest, 0, tmpIntLength);
            tmpStream.Close();

            decode(tmpByteRequest);
        }

        private void decode(byte[] asn)
        {
            // This progress marker goes into the wrapping exception: "aa" means the bytes could
            // not be parsed as a response, and "bb" means parsing worked but a later step failed.
            string line = "aa";
            try
            {
                //decodificamos el response
                tsr = new TimeStampResponse(asn);
                line = "bb";

                //obtenemos la descripcion del status
                statusString = tsr.GetStatusString();

                //obtenemos el status
                status = tsr.Status;

                //tradumcimos el stauts a string
                switch (status)
                {
                    case GRANTED:
                        statusDesc = "Granted";
                        break;

                    case GRANTED_WITH_MODS:
                        statusDesc = "Granted with Mods";
                        break;

                    case REJECTION:
                        statusDesc = "Rejection";
                        break;

                    case WAITING:
                        statusDesc = "Waiting";
                        break;

                    case REVOCATION_WARNING:
                        statusDesc = "Revocation Warning";
                        break;

                    case REVOCATION_NOTIFICATION:
                        statusDesc = "Revocation Notification";
                        break;
                }

                if (tsr.Status == GRANTED || tsr.Status == GRANTED_WITH_MODS)
                {
                    failInfo = "No Failure";

                    // The signer ID is read as a certificate selector to get the issuer name and,
                    // provisionally, the key identifier.
                    tsaName = ((X509CertStoreSelector) tsr.TimeStampToken.SignerID).IssuerAsString;
                    policyId = tsr.TimeStampToken.TimeStampInfo.Policy;
                    tsaPublicKey = ((X509CertStoreSelector) tsr.TimeStampToken.SignerID).AuthorityKeyIdentifier;
                    hashedMsg = tsr.TimeStampToken.TimeStampInfo.GetMessageImprintDigest();
                    hashAlgorithmOid = tsr.TimeStampToken.TimeStampInfo.MessageImprintAlgOid;
                    serialNumber = tsr.TimeStampToken.TimeStampInfo.SerialNumber;
                    ordering = tsr.TimeStampToken.TimeStampInfo.IsOrdered;

                    time = tsr.TimeStampToken.TimeStampInfo.GenTime;
                    
                    //recorremos los certificados que vienen en la respuesta
                    foreach (X509Certificate x509Cert in
                        tsr.TimeStampToken.GetCertificates("Collection").GetMatches(null))
                    {
                        Asn1OctetString extValue = x509Cert.GetExtensionValue(X509Extensions.ExtendedKeyUsage);
                        if (extValue != null && ExtendedKeyUsage.GetInstance(Asn1Object.FromByteArray(extValue.GetOctets())).HasKeyPurposeId(KeyPurposeID.IdKPTimeStamping))
                        {
                            tsaCertificate = x509Cert; //mandamos el del TSA
                            tsaPublicKey = x509Cert.CertificateStructure.SubjectPublicKeyInfo.GetEncoded();
                            tsaKeyAlgorithm = x509Cert.CertificateStructure.SubjectPublicKeyInfo.AlgorithmID.Algorithm.Id;
                        }
                    }
                    // Nonce and accuracy are optional in the token; when they are absent, nonce
                    // stays null and the accuracy parts stay 0.
                    if (tsr.TimeStampToken.TimeStampInfo.Nonce != null)
                    {
                        nonce = tsr.TimeStampToken.TimeStampInfo.Nonce;
                    }
                    if (tsr.TimeStampToken.TimeStampInfo.GenTimeAccuracy != null)
                    {
                        accuracySeconds = tsr.TimeStampToken.TimeStampInfo.GenTimeAccuracy.Seconds;
                        accuracyMillis = tsr.TimeStampToken.TimeStampInfo.GenTimeAccuracy.Millis;
                        accuracyMicros = tsr.TimeStampToken.TimeStampInfo.GenTimeAccuracy.Micros;
                    }
                }
                else
                {
                    //evaluamos el fail info
                    if (tsr.GetFailInfo() != null)
                    {
                        // Each set failure bit appends its label after a comma separator, so a
                        // response flagging both a bad algorithm and a system failure yields "Bad
                        // Algorithm, System Failure".
                        failCode = ((DerBitString) tsr.GetFailInfo()).IntValue;
                        failInfo = "";

                        if ((failCode & PkiFailureInfo.BadAlg) != 0)
                        {
                            failInfo += (failInfo != "" ? ", " : "") + "Bad Algorithm";
                        }
                        if ((failCode & PkiFailureInfo.BadRequest) != 0)
                        {
                            failInfo += (failInfo != "" ? ", " : "") + "Bad Request";
                        }
                        if ((failCode & PkiFailureInfo.BadDataFormat) != 0)
                        {
                            failInfo += (failInfo != "" ? ", " : "") + "Bad Data Format";
                        }
                        if ((failCode & PkiFailureInfo.TimeNotAvailable) != 0)
                        {
                            failInfo += (failInfo != "" ? ", " : "") + "Time Not Available";
                        }
                        if ((failCode & PkiFailureInfo.UnacceptedPolicy) != 0)
                        {
                            failInfo += (failInfo != "" ? ", " : "") + "Unaccepted Policy";
                        }
                        if ((failCode & PkiFailureInfo.AddInfoNotAvailable) != 0)
                        {
                            failInfo += (failInfo != "" ? ", " : "") + "Additional Info Not Available";
                        }
                        if ((failCode & PkiFailureInfo.SystemFailure) != 0)
                        {
                            failInfo += (failInfo != "" ? ", " : "") + "System Failure";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure during decoding, including the cast of the signer ID or a
                // certificate extension parse, is rewrapped with the progress marker and the inner
                // exception's full text, and the original is kept as InnerException.
                throw new Exception("linea " + line + " : " + ex.ToString(), ex);
            }
        }

        public int GetAccuracyMicros()
        {
            return accuracyMicros;
        }

        public int GetAccuracyMillis()
        {
            return accuracyMillis;
        }

        public int GetAccuracySeconds()
        {
            return accuracySeconds;
        }

        public byte[] GetDerEncoded()
        {
            // Re-encodes the parsed response; StoreToFile writes these bytes.
            return tsr.GetEncoded();
        }

        public int GetFailCode()
        {
            return failCode;
        }

        public string GetFailInfo()
        {
            return failInfo;
        }

        public string GetHashAlgorithmOid()
        {
            return hashAlgorithmOid;
        }

        public byte[] GetHashedMsg()
        {
            if (hashedMsg != null)
            {
                // Returns a copy so callers cannot alter the stored digest.
                return (byte[]) hashedMsg.Clone();
            }
            return null;
        }

        public BigInteger GetNonce()
        {
            return nonce;
        }

        public String getPolicyId()
        {
            return policyId;
        }

        public BigInteger GetSerialNumber()
        {
            return serialNumber;
        }

        public int GetStatus()
        {
            return status;
        }

        public string GetStatusDesc()
        {
            return statusDesc;
        }

        public string GetStatusString()
        {
            return statusString;
        }

        public DateTime GetTime()
        {
            // The generation time is treated as UTC whatever its Kind and is returned in the
            // machine's local time; verifyHashStamp converts it back with ToUniversalTime before
            // comparing it with a CRL date.
            DateTime universalTime = DateTime.SpecifyKind(time, DateTimeKind.Utc);
            DateTime localTime = universalTime.ToLocalTime();
            return localTime;
        }

        internal X509Certificate GetTSACertificate()
        {
            return tsaCertificate;
        }

        public string GetTsaKeyAlgorithm()
        {
            return tsaKeyAlgorithm;
        }

        public string GetTsaName()
        {
            return tsaName;
        }

        public byte[] GetTsaPublicKey()
        {
            if (tsaPublicKey != null)
            {
                // Returns a copy, as GetHashedMsg does.
                return (byte[]) tsaPublicKey.Clone();
            }
            return null;
        }

        public bool IsCertificateAttached()
        {
            return tsaCertificate != null;
        }

        public bool IsOrdered()
        {
            return ordering;
        }

        public void StoreToFile(string respPath)
        {
            byte[] byteResp = GetDerEncoded();
            // FileMode.Create replaces any existing file at the path.
            Stream fsTemp = new FileStream(respPath, FileMode.Create, FileAccess.Write);
            fsTemp.Write(byteResp, 0, byteResp.Length);
            fsTemp.Close();
        }

        public void ValidateRequest(TSQ tsq)
        {
            // Refuses responses that were not granted, because the validation reads the time-stamp
            // token.
            if (!(tsr.Status == GRANTED || tsr.Status == GRANTED_WITH_MODS))
            {
                throw new TimeStampException("Time Stamp Not Granted, cannot be validated.");
            }

            // The request is reparsed from its DER bytes. Bouncy Castle throws a
            // TspValidationException when the response does not match it, for example on a
            // different nonce, imprint or policy, and verifyHashStamp maps those messages to
            // codes.
            tsr.Validate(new TimeStampRequest(tsq.GetDerEncoded()));
        }

        public void ValidateToken(X509Certificate cert)
        {
            if (!(tsr.Status == GRANTED || tsr.Status == GRANTED_WITH_MODS))
            {
                throw new TimeStampException("Time Stamp Not Granted, cannot be validated.");
            }
            if (cert == null)
            {
                throw new TimeStampException("Certificate cannot be null");
            }

            // Checks the token's signature and signing-certificate attribute against the given
            // certificate; any mismatch surfaces as a TspValidationException.
            tsr.TimeStampToken.Validate(cert);
        }
    }
}
