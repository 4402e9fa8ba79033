/*
 * Verifies CMS (PKCS#7) signatures and the status of their signer certificates. It uses the .NET
 * SignedCms API for signatures held in memory, and BouncyCastle's streaming parser or the
 * SignedLargeCMS decoder for signatures read from a file path. Building from bytes decodes them at
 * once and fills the signed content and signer list; building from a path only stores it for later
 * file reads; CMSDetachedVerifier re-decodes bytes against separately supplied content. Verify,
 * verify and verifyColl feed the shared certificate list read by GetSubjects and GetCertificates.
 * VeificaOCSP chains date and issuer checks, a fixed issuer-name list, OCSP requests and local
 * chain checks, reporting text through a ref string.
 */
using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.IO.Compression;
using System.Collections.Generic;

using Org.BouncyCastle.Cms;
using System.Security.Cryptography;

using Org.BouncyCastle.X509.Store;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Security.Certificates;

using Org.BouncyCastle.Utilities;
using Org.BouncyCastle.Utilities.Collections;
using Org.BouncyCastle.Utilities.Encoders;

using Org.BouncyCastle.X509;
using Org.BouncyCastle.Crypto;



using Org.BouncyCastle.Ocsp;
using co.com.lorvoro.LargeCMS;
using co.com.lorvoro.toVerifyObject.core;
using co.com.lorvoro.lorvoroUtils.core;
using co.com.lorvoro.lorvoroException.core;
using Org.BouncyCastle.Asn1.Ocsp;


namespace co.com.lorvoro.toVerifyObject.core
{
    /// <summary>
    /// Holds one signature at a time. The state filled by the byte constructor or
    /// CMSDetachedVerifier is separate from the state read through SignaturePath, so which getters
    /// work depends on how the instance was set up.
    /// </summary>
    public class CMSAttachedVerifier
    {
        public enum CertificateStatus { Good, Revoked, Unknown };

        /// <summary>
        /// Signed content taken from the decoded SignedCms: for an attached signature, the data
        /// embedded in it; for a detached one, the bytes passed to CMSDetachedVerifier.
        /// </summary>
        private byte[] contentInfoByteArray;
        private byte[] signedCmsByteArray;
        private SignedCms signedCms;
        private SignerInfoCollection signerInfoCollection;
        /// <summary>
        /// Signer certificates accepted by Verify or handed to verifyColl; read by GetSubjects and
        /// GetCertificates and null until one of those runs.
        /// </summary>
        private X509CertificateCollection certificatesCollection;
        /// <summary>
        /// Signing times supplied to verifyColl, index-aligned with certificatesCollection.
        /// </summary>
        private ArrayList listTimes;
        public static readonly int BufferSize = 32768;
        /// <summary>
        /// Path of the signature file read by NewParser, Verify, CreateFile and GetSubjectDN; set
        /// only by the path constructor or the property.
        /// </summary>
        protected string signaturePath;


        /// <summary>
        /// Gets or sets the content info byte array.
        /// </summary>
        /// <value>The content info byte array.</value>
        public byte[] ContentInfoByteArray
        {
            get
            {
                return contentInfoByteArray;
            }
            set
            {
                contentInfoByteArray = value;
            }
        }

        /// <summary>
        /// Gets or sets the signed CMS byte array.
        /// </summary>
        /// <value>The signed CMS byte array.</value>
        public byte[] SignedCmsByteArray
        {
            get
            {
                return signedCmsByteArray;
            }
            set
            {
                signedCmsByteArray = value;
            }
        }

        /// <summary>
        /// Gets or sets the signed CMS.
        /// </summary>
        /// <value>The signed CMS.</value>
        public SignedCms SignedCms
        {
            get
            {
                return signedCms;
            }
            set
            {
                signedCms = value;
            }
        }

        /// <summary>
        /// Gets or sets the signer info collection.
        /// </summary>
        /// <value>The signer info collection.</value>
        public SignerInfoCollection SignerInfoCollection
        {
            get
            {
                return signerInfoCollection;
            }
            set
            {
                signerInfoCollection = value;
            }
        }

        public string SignaturePath
        {
            get
            {
                return signaturePath;
            }
            set
            {
                signaturePath = value;
            }
        }

        /// <summary>
        /// Opens a new read stream on SignaturePath on every call, so each parser reads the file
        /// from its start; the caller closes the parser.
        /// </summary>
        protected CmsSignedDataParser NewParser()
        {
            return new CmsSignedDataParser(File.OpenRead(SignaturePath));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CMSAttachedVerifier"/> class.
        /// </summary>
        /// <param name="signedCmsByteArray">The signed CMS byte array.</param>
        public CMSAttachedVerifier(byte[] signedCmsByteArray)
        {
            try
            {
                // A default SignedCms treats the signature as attached, so Decode reads the
                // content from inside the structure. A null array is reported as 1001, a decode
                // failure as 1002 and anything else as 1000.
                this.signedCmsByteArray = signedCmsByteArray;
                signedCms = new SignedCms();
                signedCms.Decode(this.signedCmsByteArray);
                // Keeps the embedded content and signer list in fields so the getters work without
                // decoding again.
                contentInfoByteArray = signedCms.ContentInfo.Content;
                signerInfoCollection = signedCms.SignerInfos;
            }
            catch (ArgumentNullException ane)
            {
                throw new LorvoroException(1001, ane);
            }
            catch (CryptographicException ce)
            {
                throw new LorvoroException(1002, ce);
            }
            catch (Exception e)
            {
                throw new LorvoroException(1000, e);
            }
        }


        /// <summary>
        /// Only stores the path. signedCms and signerInfoCollection stay null, so checkStructure
        /// and verify return false and the SignedCms-based getters throw until CMSDetachedVerifier
        /// is called.
        /// </summary>
        public CMSAttachedVerifier(string path)
        {
            SignaturePath = path;
        }

        /// <summary>
        /// Despite being a method, it reinitialises this instance for a detached signature. The
        /// supplied file bytes become the ContentInfo, and detached=true makes the signature be
        /// checked against those bytes rather than against embedded content. Decode failures map to
        /// 1028 here instead of 1002.
        /// </summary>
        public void CMSDetachedVerifier(byte[] filetoVerify, byte[] signedCmsByteArray)
        {
            try
            {
                this.signedCmsByteArray = signedCmsByteArray;
                ContentInfo contentInfo = new ContentInfo(filetoVerify);
                signedCms = new SignedCms(contentInfo, true);
                signedCms.Decode(this.signedCmsByteArray);
                contentInfoByteArray = signedCms.ContentInfo.Content;
                signerInfoCollection = signedCms.SignerInfos;
            }
            catch (ArgumentNullException ane)
            {
                throw new LorvoroException(1001, ane);
            }
            catch (CryptographicException ce)
            {
                throw new LorvoroException(1028, ce);
            }
            catch (Exception e)
            {
                throw new LorvoroException(1000, e);
            }
        }



        /// <summary>
        /// Structures the check.
        /// </summary>
        /// <returns>The structure check.</returns>
        public bool checkStructure()
        {
            try
            {
                // Passing true checks only the signature values, not the signer certificate
                // chains. Any exception gives false, including the NullReferenceException raised
                // on an instance built from a path.
                signedCms.CheckSignature(true);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Checks the specified signature.
        /// </summary>
        /// <param name="signature">The signature.</param>
        /// <returns></returns>
        public static bool Check(string signature)
        {
            // Static and independent of any instance state; the input is Base64 text of the
            // encoded signature.
            SignedCms signedCms = new SignedCms();
            bool reToReturn;


            try
            {
                // Invalid Base64 raises FormatException and an unparsable structure raises
                // CryptographicException; both end in false.
                signedCms.Decode(Convert.FromBase64String(signature));

                try
                {
                    // Passing false also validates each signer certificate chain, so an untrusted
                    // or expired certificate gives false even when the signature value matches.
                    signedCms.CheckSignature(false);
                    reToReturn = true;
                }
                catch (CryptographicException)
                {
                    reToReturn = false;
                }
            }
            catch (CryptographicException)
            {
                reToReturn = false;
            }
            catch (FormatException)
            {
                reToReturn = false;
            }

            return reToReturn;
        }

        #region verify

        /// <summary>
        /// Decodes the file at signaturePath with SignedLargeCMS, making up to three attempts on
        /// fresh streams while it reports no signer certificates. It then runs VeificaOCSP on each
        /// certificate, using the two encoded issuer certificates. The first certificate that fails
        /// stops the loop with false, and the certificates checked before it stay in
        /// certificatesCollection.
        /// </summary>
        public bool Verify(byte[] intermedia, byte[] intermedia2)
        {
            try
            {
                FileStream fstream = null;
                SignedLargeCMS p = null;
                X509Certificate2Collection col = null;
                try
                {
                    // FileMode.Open throws when the file does not exist; this surfaces as
                    // LorvoroException 1002.
                    fstream = File.Open(signaturePath, FileMode.Open);
                    p = new SignedLargeCMS();
                    try
                    {
                        p.Decode(null, fstream, null);
                        col = p.SignerCertificates;
                        // Each new attempt closes the old stream and disposes the old decoder, so
                        // every decode reads the file from the start with a new object.
                        if (col.Count.ToString() == "0")
                        {
                            fstream.Close();
                            fstream = File.Open(signaturePath, FileMode.Open);
                            p.Dispose();
                            p = new SignedLargeCMS();
                            p.Decode(null, fstream, null);
                            col = p.SignerCertificates;
                            if (col.Count.ToString() == "0")
                            {
                                fstream.Close();
                                fstream = File.Open(signaturePath, FileMode.Open);
                                p.Dispose();
                                p = new SignedLargeCMS();
                                p.Decode(null, fstream, null);
                                col = p.SignerCertificates;

                                if (col.Count.ToString() == "0")
                                {
                                    // After three attempts with no signer certificate the method
                                    // gives up; this exception is caught below and wrapped again
                                    // as 1002.
                                    throw new LorvoroException(1002, (Exception)null);
                                }
                            }
                        }
                    }
                    finally
                    {
                        // Releases the file and the decoder whether decoding worked or not; only
                        // col is used after this point.
                        fstream.Close();

                        p.Dispose();
                    }
                    if (col.Count == 0)
                    {
                        throw new LorvoroException(1002, (Exception)null);
                    }

                    // Replaced on each call, so certificates kept by an earlier Verify or
                    // verifyColl are dropped.
                    certificatesCollection = new X509Certificate2Collection();

                    foreach (X509Certificate2 certificadoFirmante in col)
                    {
                        string response = "";
                        // The descriptive text is discarded; only the boolean outcome matters
                        // here.
                        if (!VeificaOCSP(certificadoFirmante, intermedia, intermedia2, ref response)) return false;
                        certificatesCollection.Add(certificadoFirmante);
                    }
                }
                catch (Exception e)
                {
                    // Every failure, including a LorvoroException raised inside, is wrapped as
                    // 1002, and the outer catch wraps it once more.
                    throw new LorvoroException(1002, e);
                }
            }
            catch (Exception ex)
            {
                throw new LorvoroException(1002, ex);
            }
            return true;

        }

        /// <summary>
        /// Verifies the specified verify signature only.
        /// </summary>
        /// <returns>The verify.</returns>
        public bool verify(bool verifySignatureOnly, byte[] intermedia, byte[] intermedia2)
        {
            try
            {
                // The signature values must check out first. Then every signer certificate
                // embedded in the SignedCms goes to VeificaOCSP, and any exception, for example a
                // signer whose certificate is absent, becomes false.
                if (!checkStructure()) return false;
                foreach (SignerInfo signerInfo in signerInfoCollection)
                {
                    string response = "";
                    if (!VeificaOCSP(signerInfo.Certificate, intermedia, intermedia2, ref response)) return false;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }



        /// <summary>
        /// Verifies the coll.
        /// </summary>
        /// <param name="certColl">The cert coll.</param>
        public void verifyColl(X509CertificateCollection certColl, DateTime[] list)
        {
            try
            {
                // Keeps the caller's collection itself and builds the times list in step with it,
                // so index i of listTimes belongs to certificate i.
                certificatesCollection = certColl;
                listTimes = new ArrayList(list.Length);
                int i = 0;
                foreach (System.Security.Cryptography.X509Certificates.X509Certificate certificate in certColl)
                {

                    X509Certificate2 certificadoFirmante = (X509Certificate2)certificate;
                    // list needs at least as many entries as certColl has certificates. Example:
                    // three certificates with two times fail on the third with
                    // IndexOutOfRangeException, reported as 1000. A non-X509Certificate2 entry
                    // fails the cast and is also reported as 1000.
                    listTimes.Add(list[i]);
                    i++;
                }
            }
            catch (ArgumentNullException ane)
            {
                throw new LorvoroException(1003, new String[] { ane.Message }, ane);
            }
            catch (CryptographicException ce)
            {
                throw new LorvoroException(1004, new String[] { ce.Message }, ce);
            }
            catch (InvalidOperationException ioe)
            {
                throw new LorvoroException(1005, ioe);
            }
            catch (Exception e)
            {
                if (e is LorvoroException)
                {
                    throw e;
                }
                else
                {
                    throw new LorvoroException(1000, e);
                }
            }
        }

        /// <summary>
        /// Verifies the signer microsoft store.
        /// </summary>
        /// <param name="certificate">The certificate.</param>
        public void verifySignerMicrosoftStore(X509Certificate2 certificate, StoreName currentStore)
        {
            try
            {
                /* Search to microsoft store */
                X509Store store = new X509Store(currentStore, StoreLocation.CurrentUser);
                // OpenExistingOnly makes a missing store raise CryptographicException, reported as
                // 1021, instead of creating the store.
                store.Open(OpenFlags.OpenExistingOnly);
                X509Certificate2Collection certCollection = store.Certificates;
                store.Close();
                // The last argument true keeps only certificates that pass .NET validity checks,
                // so an expired or untrusted copy in the store counts as absent and leads to 1023.
                // A found certificate must then also have an issuer on the fixed list from
                // checkCertificateLorvoro.
                X509Certificate2Collection searchCertificates = certCollection.Find(X509FindType.FindByThumbprint, certificate.Thumbprint, true);
                /* Fail if the certificate is not in the store */
                if (searchCertificates.Count == 0)
                {
                    throw new LorvoroException(1023, new string[] { certificate.Subject }, new Exception("Confianza del firmante."));
                }

                checkLorvoroCertificates(certificate);
            }
            catch (ArgumentException ae)
            {
                throw new LorvoroException(1019, new string[] { ae.Message }, ae);
            }
            catch (CryptographicException ce)
            {
                throw new LorvoroException(1021, new String[] { ce.Message }, ce);
            }
            catch (System.Security.SecurityException se)
            {
                throw new LorvoroException(1022, new string[] { se.Message }, se);
            }
            catch (Exception e)
            {
                // Error 1023 from the lookup and from checkLorvoroCertificates passes through with
                // its own code; other exception types become 1000.
                if (e is LorvoroException)
                {
                    throw e;
                }
                else
                {
                    throw new LorvoroException(1000, e);
                }
            }
        }
        /// <summary>
        /// Verifies the signer thumbprint.
        /// </summary>
        /// <param name="certificate">The certificate.</param>
        public void verifySignerThumbprint(X509Certificate2 certificate, string thumbprint)
        {
            try
            {
                // Ordinal, case-sensitive comparison. .NET reports Thumbprint as uppercase hex, so
                // a thumbprint given in lowercase or with spaces does not match and raises 1023. A
                // null certificate gives NullReferenceException, reported as 1024; a null
                // thumbprint simply does not match.
                if (!certificate.Thumbprint.Equals(thumbprint))
                {
                    throw new LorvoroException(1023, new string[] { certificate.Subject }, new Exception("Confianza del firmante."));
                }
            }
            catch (NullReferenceException ne)
            {
                throw new LorvoroException(1024, new string[] { ne.Message }, ne);
            }
            catch (Exception e)
            {
                if (e is LorvoroException)
                {
                    throw e;
                }
                else
                {
                    throw new LorvoroException(1000, e);
                }
            }
        }





        /// <summary>
        /// Creates the file.
        /// </summary>
        /// <returns>The file.</returns>
        public string CreateFile()
        {
            // Writes the signed content under the path that RemoveExtension returns for
            // SignaturePath.
            return CreateFile(Com.Lorvoro.IO.Path.RemoveExtension(SignaturePath));
        }



        /// <summary>
        /// Creates the file.
        /// </summary>
        /// <returns>The file.</returns>
        public string CreateFile(string filename)
        {
            string fileOut = null;

            Org.BouncyCastle.Cms.CmsSignedDataParser sp = null;

            try
            {
                // The parser streams from this file, so the content must be copied while the using
                // block keeps it open.
                using (FileStream fileSignature = File.Open(SignaturePath, FileMode.Open))
                {
                    sp = new CmsSignedDataParser(fileSignature);

                    Stream input = sp.GetSignedContent().ContentStream;


                    fileOut = filename;

                    FileStream file = File.Create(fileOut);
                    try
                    {
                        int readBytes;
                        // Copies one byte at a time until ReadByte returns -1 at the end of the
                        // content.
                        while ((readBytes = input.ReadByte()) != -1)
                            file.WriteByte(Convert.ToByte(readBytes));
                    }
                    finally
                    {
                        input.Close();
                        file.Close();
                    }
                }

                return fileOut;
            }
            catch
            {
                // Any failure returns null instead of a path, for example a missing file or a
                // signature without embedded content, where GetSignedContent gives nothing to
                // read. A partly written output file is left in place.
                return null;

            }
            finally
            {
                // sp is still null when the file could not be opened; the check keeps finally from
                // failing a second time.
                if (sp != null)
                    sp.Close();
            }
        }

        public string getOriginalFileName()
        {
            return "";
        }

        #endregion verify

        #region getters

        /// <summary>
        /// Gets the signers signing time formated.
        /// </summary>
        /// <returns></returns>
        public ArrayList getSignedTimeXSigner()
        {
            try
            {
                // Builds one entry per signer, in signer order: the SigningTime of a signing-time
                // attribute, or null when there is none. A signer with two such attributes adds
                // two entries, which shifts the positions of later signers.
                ArrayList listDates = new ArrayList(signerInfoCollection.Count);

                for (int i = 0; i < signerInfoCollection.Count; i++)
                {
                    Boolean flagTime = false;

                    for (int j = 0; j < signerInfoCollection[i].SignedAttributes.Count; j++)
                    {
                        // Only the first value of each signed attribute is inspected; an attribute
                        // with no values throws and is reported as 1000.
                        if (signerInfoCollection[i].SignedAttributes[j].Values[0] is Pkcs9SigningTime)
                        {

                            Pkcs9SigningTime pkcs9 = (Pkcs9SigningTime)signerInfoCollection[i].SignedAttributes[j].Values[0];
                            listDates.Add(pkcs9.SigningTime);
                            flagTime = true;

                        }
                    }

                    if (!flagTime)
                    {
                        listDates.Add(null);
                    }
                }
                return listDates;
            }
            catch (ArgumentNullException ane)
            {
                throw new LorvoroException(1001, ane);
            }
            catch (NotSupportedException nse)
            {
                throw new LorvoroException(1006, nse);
            }
            catch (Exception e)
            {
                throw new LorvoroException(1000, e);
            }
        }

        public ArrayList getSignersSubjects()
        {
            try
            {
                // Subjects of the signers' embedded certificates, in signer order. A signer whose
                // certificate is not included has a null Certificate, and the resulting
                // NullReferenceException is reported as 1000.
                ArrayList subjects = new ArrayList(signerInfoCollection.Count);
                for (int i = 0; i < signerInfoCollection.Count; i++)
                {
                    subjects.Add(signerInfoCollection[i].Certificate.Subject);
                }
                return subjects;
            }
            catch (CryptographicException ce)
            {
                throw new LorvoroException(1002, ce);
            }
            catch (NotSupportedException nse)
            {
                throw new LorvoroException(1006, nse);
            }
            catch (Exception e)
            {
                throw new LorvoroException(1000, e);
            }
        }

        /// <summary>
        /// Gets the signers certificates.
        /// </summary>
        /// <returns></returns>
        public ArrayList getSignersCertificates()
        {
            try
            {
                // Same order as getSignersSubjects, but certificates absent from the signature
                // appear as null entries instead of raising an error.
                ArrayList certificates = new ArrayList(signerInfoCollection.Count);
                for (int i = 0; i < signerInfoCollection.Count; i++)
                {
                    certificates.Add(signerInfoCollection[i].Certificate);
                }
                return certificates;
            }
            catch (ArgumentNullException ane)
            {
                throw new LorvoroException(1001, ane);
            }
            catch (NotSupportedException nse)
            {
                throw new LorvoroException(1006, nse);
            }
            catch (Exception e)
            {
                throw new LorvoroException(1000, e);
            }
        }



        /// <summary>
        /// Gets the DN.
        /// </summary>
        /// <returns></returns>
        public string GetDNValue(string identifier)
        {
            return (string)GetSubjectDN().GetValueList(new DerObjectIdentifier(identifier))[0];
        }

        /// <summary>
        /// Gets the serial number.
        /// </summary>
        /// <returns></returns>
        public string getSerialNumber()
        {
            try
            {
                // Uses only the first signer. The cast assumes the signer is identified by issuer
                // and serial number; a signer identified by subject key identifier fails the cast,
                // as does an empty signer list, and both are reported as 1000.
                X509IssuerSerial issuerSerial = (X509IssuerSerial)signerInfoCollection[0].SignerIdentifier.Value;
                return issuerSerial.SerialNumber;
            }
            catch (ArgumentNullException ane)
            {
                throw new LorvoroException(1001, ane);
            }
            catch (NotSupportedException nse)
            {
                throw new LorvoroException(1006, nse);
            }
            catch (Exception e)
            {
                throw new LorvoroException(1000, e);
            }
        }

        /// <summary>
        /// Gets the subject.
        /// </summary>
        /// <returns></returns>
        public String GetSubject()
        {
            // Reads the file at SignaturePath, not the SignedCms decoded in memory.
            return GetSubjectDN().ToString();
        }

        /// <summary>
        /// Gets the subject DN.
        /// </summary>
        /// <returns></returns>
        protected X509Name GetSubjectDN()
        {

            CmsSignedDataParser sp = NewParser();
            try
            {
                // The parser streams the file, so the signed content must be read through before
                // the signer information after it can be reached.
                sp.GetSignedContent().Drain();

                IEnumerator it = sp.GetSignerInfos().GetSigners().GetEnumerator();
                // Only the first signer is used; when there are no signers, reading it.Current
                // throws.
                it.MoveNext();

                // Matches the signer's identifier against the certificates stored in the
                // signature. When nothing matches, reading the subject fails with an exception.
                IEnumerator certIt =
                    sp.GetCertificates("Collection").GetMatches(((SignerInformation)it.Current).SignerID)
                    .GetEnumerator();
                certIt.MoveNext();
                Org.BouncyCastle.X509.X509Certificate c = (certIt.Current as Org.BouncyCastle.X509.X509Certificate);

                return c.SubjectDN;
            }
            finally
            {
                // Closes the parser on success and on failure.
                sp.Close();
            }

        }


        /// <summary>
        /// Gets the subjects.
        /// </summary>
        /// <returns></returns>
        public ArrayList GetSubjects()
        {
            ArrayList subjects = new ArrayList();
            // Depends on certificatesCollection having been filled by Verify or verifyColl; before
            // either runs, the loop meets null and throws.
            foreach (System.Security.Cryptography.X509Certificates.X509Certificate certificate in certificatesCollection)
            {
                X509Certificate2 certificadoFirmante = (X509Certificate2)certificate;
                subjects.Add(certificadoFirmante.Subject);
            }
            return subjects;
        }

        /// <summary>
        /// Gets the certificates.
        /// </summary>
        /// <returns></returns>
        public ArrayList GetCertificates()
        {
            ArrayList subjects = new ArrayList();
            // Same certificates and order as GetSubjects, returned as X509Certificate2 objects.
            foreach (System.Security.Cryptography.X509Certificates.X509Certificate certificate in certificatesCollection)
            {
                X509Certificate2 certificadoFirmante = (X509Certificate2)certificate;
                subjects.Add(certificadoFirmante);
            }
            return subjects;
        }

        /// <summary>
        /// Gets the signers signing time.
        /// </summary>
        /// <returns>The signers signing time.</returns>
        public ArrayList GetSignersSigningTime()
        {
            // Only verifyColl fills this list; otherwise it is null.
            return listTimes;
        }

        #endregion getters


        /// <summary>
        /// Checks the revocation.
        /// </summary>
        /// <param name="cert">The cert.</param>
        protected void checkRevocation(X509Certificate2 cert)
        {
            // Builds the chain with online revocation checks for every certificate in it. Any
            // status entry, whatever its flag (revoked, untrusted root, expired, revocation server
            // offline), throws LorvoroException 1025, so a normal return means the chain reported
            // no status at all.
            X509Chain ch = new X509Chain();
            ch.ChainPolicy.RevocationFlag = X509RevocationFlag.EntireChain;
            ch.ChainPolicy.RevocationMode = X509RevocationMode.Online;
            ch.ChainPolicy.VerificationFlags = X509VerificationFlags.NoFlag;
            ch.Build(cert);
            if (ch.ChainStatus.Length != 0)
                foreach (X509ChainStatus cs in ch.ChainStatus)
                {
                    throw new LorvoroException(1025, new string[] { cert.Subject }, new Exception("Certificado Revocado"));

                }
        }

        /**
         * Metodos OCSP
         */
        /// <summary>
        /// Load a X509Certiticate from a .der file
        /// </summary>
        /// <param name="filename">The path to the .der file</param>
        /// <returns></returns>
        public static Org.BouncyCastle.X509.X509Certificate LoadCertificate(string filename)
        {
            // Reads the first certificate in the file with BouncyCastle's parser; the using block
            // closes the file after parsing.
            X509CertificateParser cer = new X509CertificateParser();
            using (FileStream fis = new FileStream(filename, FileMode.Open))
            {
                Org.BouncyCastle.X509.X509Certificate cacert = cer.ReadCertificate(fis);
                return cacert;
            }
        }

        /// <summary>
        /// Builds the same online chain as the instance checkRevocation but reports instead of
        /// throwing. Only the first status entry is compared, by equality with State, giving true
        /// or false; a chain with no status entries gives false.
        /// </summary>
        public static bool checkRevocation(X509Certificate2 cert, X509ChainStatusFlags State)
        {

            X509Chain ch = new X509Chain();
            ch.ChainPolicy.RevocationFlag = X509RevocationFlag.EntireChain;
            ch.ChainPolicy.RevocationMode = X509RevocationMode.Online;
            ch.ChainPolicy.VerificationFlags = X509VerificationFlags.NoFlag;
            ch.Build(cert);
            if (ch.ChainStatus.Length != 0)
            {
                foreach (X509ChainStatus cs in ch.ChainStatus)
                {
                    if (cs.Status == State)
                    {
                        return true;
                    }

                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Perform an OCSP request using BouncyCastle API
        /// </summary>
        /// <param name="certToVerify">Certificate to check</param>
        /// <param name="issuerCert">Issuer certificate</param>
        /// <returns>Certificate status</returns>
        public static String OcspRequest(Org.BouncyCastle.X509.X509Certificate certToVerify, Org.BouncyCastle.X509.X509Certificate issuerCert)
        {
            try
            {
                // OcspUtils builds the request, sends it over HTTP and interprets the answer. This
                // method only picks the responder address and turns failures into status strings.
                OcspUtils ou = new OcspUtils();
                OcspReq req = ou.GenerateOcspRequest(certToVerify, issuerCert);

                string url = "";
                // url starts empty, so the responder address always comes from the certificate
                // through GetOscpUrl, with a fixed responder used when that yields null.
                if (url == "")
                {
                    url = ou.GetOscpUrl(certToVerify);
                }

                if (url == null)
                    url = "http://ocsp.ca-provider.example";

                OcspResp response = ou.GenerateHttpRequest(req, url);
                string resultado = ou.ProcessOcspResponse(response, certToVerify, issuerCert);
                return resultado;
            }
            catch (Org.BouncyCastle.Security.Certificates.CertificateExpiredException)
            {
                // An expired certificate returns this text, which VeificaSoloOCSP compares
                // against; every other failure returns "0".
                return "Certificado Vencido.";
            }
            catch (CertificateNotYetValidException)
            {
                return "0";
            }
            catch (CertificateParsingException)
            {
                return "0";
            }
            catch (IOException)
            {
                return "0";
            }
            catch (Exception)
            {
                return "0";
            }
        }

        /// <summary>
        /// Perform an OCSP request using BouncyCastle API
        /// </summary>
        /// <param name="issuerCert">Issuer certificate</param>
        /// <param name="serialNumber">Serial number of the certificate to check</param>
        /// <returns>Certificate status</returns>
        public static String OcspRequest(Org.BouncyCastle.X509.X509Certificate issuerCert, Org.BouncyCastle.Math.BigInteger serialNumber)
        {
            try
            {
                OcspUtils ou = new OcspUtils();
                // The certificate is known only by serial number, so there is no address to read
                // from it and the fixed responder is always used.
                OcspReq req = ou.GenerateOcspRequest(serialNumber, issuerCert);
                String url = "http://ocsp.ca-provider.example";
                OcspResp response = ou.GenerateHttpRequest(req, url);
                String resultado = ou.ProcessOcspResponse(response, serialNumber, issuerCert);
                return resultado;
            }
            catch (Org.BouncyCastle.Security.Certificates.CertificateExpiredException)
            {
                return "Certificado Vencido.";
            }
            catch (CertificateNotYetValidException)
            {
                return "0";
            }
            catch (CertificateParsingException)
            {
                return "0";
            }
            catch (IOException)
            {
                return "0";
            }
            catch (Exception)
            {
                return "0";
            }
        }

        /// <summary>
        /// Checks the dates of the certificate and both issuers and whether
        /// the certificate was issued by one of them
        /// </summary>
        /// <param name="certToVerify">Certificate to check</param>
        /// <param name="issuerCert">Issuer certificate</param>
        /// <param name="issuerCert2">Second issuer certificate</param>
        /// <returns>Certificate status</returns>
        public static String OcspClient(Org.BouncyCastle.X509.X509Certificate certToVerify, Org.BouncyCastle.X509.X509Certificate issuerCert, Org.BouncyCastle.X509.X509Certificate issuerCert2)
        {
            try
            {

                // Makes no network request. Checks run in this order: validity of the certificate,
                // then of each issuer, then the issuer-name match. It returns "2" when any of the
                // three has expired, "0" when any is not yet valid, "1" when neither issuer's
                // subject matches the certificate's issuer, and "Ok" otherwise. Other exceptions,
                // such as from a null issuer, propagate.
                certToVerify.CheckValidity();
                issuerCert.CheckValidity();
                issuerCert2.CheckValidity();

                X509Name subjectCert = certToVerify.IssuerDN;
                X509Name subjectIssuerCert = issuerCert.SubjectDN;
                X509Name subjectIssuerCert2 = issuerCert2.SubjectDN;

                // Example: a certificate issued by the second issuer fails the first comparison
                // but passes the second, so the result is "Ok"; only a match with neither gives
                // "1".
                if (!subjectIssuerCert.Equivalent(subjectCert) && !subjectIssuerCert2.Equivalent(subjectCert))
                {
                    return "1";

                }
            }
            catch (Org.BouncyCastle.Security.Certificates.CertificateExpiredException)
            {

                return "2";
            }
            catch (CertificateNotYetValidException)
            {
                return "0";
            }
            catch (OcspException)
            {
                return "0";
            }

            return "Ok";
        }

        /// <summary>
        /// Verificación de la canidad de certificados firmante
        /// </summary>
        /// <param name="certificate"></param>
        public static bool checkCertificateLorvoro(X509Certificate2 certificate)
        {

            // Exact, case-sensitive comparison of the whole issuer string against three fixed
            // names. The same name written with its attributes in another order or with other
            // spacing returns false.
            if (!certificate.Issuer.Equals("CN=AC Subordinada Certic\u00e1mara S.A., O=Sociedad Cameral de Certificación Digital - Certicámara S.A., C=CO") &&
                !certificate.Issuer.Equals("CN=Certificado Empresarial Clase-A, O=Lorvoro S.A. Entidad de Certificacion, L=Carrera 9 16-21 Bogota, C=CO") &&
                !certificate.Issuer.Equals("CN=AC SUB LORVORO, O=LORVORO S.A, OU=NIT 830084433-7, C=CO, S=DISTRITO CAPITAL, L=BOGOTA, STREET=www.lorvoro.com"))
            {
                return false;
                /* no es de certicámara */

            }
            return true;

        }


        /// <summary>
        /// Verificación de la canidad de certificados firmante
        /// </summary>
        /// <param name="certificate"></param>
        public static void checkLorvoroCertificates(X509Certificate2 certificate)
        {

            // Turns a false from checkCertificateLorvoro into LorvoroException 1023 carrying the
            // certificate subject.
            if (!checkCertificateLorvoro(certificate))
            {
                throw new LorvoroException(1023, new string[] { certificate.Subject }, new Exception("Confianza del firmante."));

            }
        }



        /// <summary>
        /// Permite confirmar si el estado de un certificado es revocado
        /// </summary>
        /// <param name="serialNumber">Numero de serie del certificado que se desea validar</param>
        /// <param name="iisuer">Arreglo de bytes del certificado intermedio</param>
        /// <param name="response">Respuesta de la funcion</param>
        /// <returns>Estado del certificado (true el certificado es valido, false el estado no se puede corfirmar)</returns>
        public static bool VeificaSoloOCSP(string serialNumber, byte[] iisuer, ref string response)
        {


            // iisuer holds the encoded issuer certificate. The status is looked up by serial
            // number alone through the fixed OCSP responder.
            X509CertificateParser cer = new X509CertificateParser();
            Org.BouncyCastle.X509.X509Certificate iisuerCert = cer.ReadCertificate(iisuer);
            bool _continue = false;
            bool certificadoValido = true;


            // serialNumber is read as hexadecimal, for example "1A2B" becomes 6699.
            string respuesta = OcspRequest(iisuerCert, new Org.BouncyCastle.Math.BigInteger(serialNumber, 16));

            // "0", which OcspRequest also returns on any failure, moves on to the CRL check. "1"
            // is treated as revoked. Any other answer is copied into response and counts as valid
            // unless it is the expired-certificate text.
            if (respuesta == "0")
                _continue = true;
            else if (respuesta == "1")
            {
                _continue = false;
                response = "El certificado se encuentra revocado";
                certificadoValido = false;
            }
            else
            {
                response = respuesta;
                certificadoValido = respuesta != "Certificado Vencido.";
            }

            if (_continue)
            {
                // Only reached on "0". A serial that CertUtil.IsCertificateInCrl finds gives
                // false; otherwise the method returns true with response unchanged.
                if (APILorvoro.co.com.lorvoro.toVerifyObject.core.CertUtil.IsCertificateInCrl(serialNumber))
                {
                    response = "Certificado En Crl(Revocado)";
                    return false;
                }
            }

            return certificadoValido;
        }
        /// <summary>
        /// Permite confirmar si el estado de un certificado es revocado
        /// </summary>
        /// <param name="cer">Certificado al cual se desea realizar la confirmación del estado</param>
        /// <param name="iisuer">Arreglo de bytes del certificado intermedio</param>
        /// <param name="iisuer2">Arreglo de bytes del certificado intermedio 2</param>
        /// <param name="response">Respuesta de la funcion</param>
        /// <returns>Estado del certificado (true el certificado es valido, false el estado no se puede corfirmar)</returns>
        public static bool VeificaOCSP(X509Certificate2 cer, byte[] iisuer, byte[] iisuer2, ref string response)
        {

            // Both issuer arrays are parsed before anything else. The .NET certificate is
            // converted to BouncyCastle form so OcspClient and OcspRequest can use it.
            X509CertificateParser cerP = new X509CertificateParser();
            Org.BouncyCastle.X509.X509Certificate iisuerCert = cerP.ReadCertificate(iisuer);
            Org.BouncyCastle.X509.X509Certificate iisuerCert2 = cerP.ReadCertificate(iisuer2);


            Org.BouncyCastle.X509.X509Certificate certificate = DotNetUtilities.FromX509Certificate(cer);


            // OcspClient picks the branch. "0" (not yet valid) and "1" (issuer not among the two
            // given, noted in response) skip OCSP and go to the local chain checks below. "2"
            // (expired) returns false at once. "Ok" takes the OCSP path.
            string respuesta = OcspClient(certificate, iisuerCert, iisuerCert2);
            bool _continue = false;
            bool certificadovalido = true;
            if (respuesta == "0")
                _continue = true;
            else if (respuesta == "1")
            {
                response = "No es firmante de confianza";
                _continue = true;
            }
            else
            {
                if (respuesta == "2")
                {
                    response = "El certificado se encuentra vencido";
                    return false;
                }
                else
                {
                    // Certificates whose issuer is not on the fixed list are reported to the
                    // InformacionFirmantes web service. Any error from that call is swallowed, so
                    // it never changes the outcome.
                    if (!checkCertificateLorvoro(cer))
                    {
                        try
                        {
                            APILorvoro.InformacionFirmantes.InformacionFirmantes informacionFirmantes = new APILorvoro.InformacionFirmantes.InformacionFirmantes();
                            informacionFirmantes.Url = "https://requests.ca-provider.example/SSPS/Servicios/InformacionFirmantes.asmx";
                            informacionFirmantes.InformacionFirmantesM(cer.SerialNumber.ToString(), cer.IssuerName.ToString(), cer.Subject, cer.NotBefore, cer.NotAfter);

                        }
                        catch { }
                    }


                    // OCSP is asked against the first issuer only. "0" continues to the local
                    // checks and "1" returns false as revoked. Any other answer is put in
                    // response, and the method returns true without running the local checks.
                    string respuestaX = OcspRequest(certificate, iisuerCert);

                    if (respuestaX == "0")
                        _continue = true;
                    else
                    {
                        if (respuestaX == "1")
                        {
                            response = "El certificado se encuentra revocado";
                            return false;
                        }
                        else
                            response = respuestaX;
                    }
                }
            }
            // Reached after "0" or "1" from OcspClient, or after "0" from OCSP.
            if (_continue)
            {
                if (!checkCertificateLorvoro(cer))
                {
                    try
                    {
                        APILorvoro.InformacionFirmantes.InformacionFirmantes informacionFirmantes = new APILorvoro.InformacionFirmantes.InformacionFirmantes();
                        informacionFirmantes.Url = "https://requests.ca-provider.example/SSPS/Servicios/InformacionFirmantes.asmx";
                        informacionFirmantes.InformacionFirmantesM(cer.SerialNumber.ToString(), cer.IssuerName.Name.ToString(), cer.Subject.ToString(), cer.NotBefore, cer.NotAfter);
                    }
                    catch
                    {
                    }
                }

                // X509Certificate2.Verify builds and checks the chain with the default system
                // policy. Only when it fails are the status checks below used to choose the
                // message, and every failing branch ends with false.
                if (cer.Verify())
                {
                    response = "Verificación satisfactoria";
                }
                else
                {
                    // Unknown revocation status is tested before Revoked, and each test builds a
                    // new online chain. When neither matches, an expired certificate gets the
                    // expiry message and anything else gets the same installation message as the
                    // unknown-status case.
                    if (checkRevocation(cer, X509ChainStatusFlags.RevocationStatusUnknown))
                    {
                        response = "Pendiente la instalación de certificados revocados raíz CA y CRL\n\nPara mayor información puede ingresar a www.ca-provider.example/soporte-tecnico/manuales-de-soporte-tecnico/";
                        certificadovalido = false;
                    }
                    else
                    {
                        if (checkRevocation(cer, X509ChainStatusFlags.Revoked))
                        {
                            response = "El certificado se encuentra revocado";
                            certificadovalido = false;
                        }
                        else
                        {
                            if (!certificate.IsValidNow)
                            {
                                response = "El certificado se encuentra vencido";
                                certificadovalido = false;
                            }
                            else
                            {
                                response = "Pendiente la instalación de certificados revocados raíz CA y CRL\n\nPara mayor información puede ingresar a www.ca-provider.example/soporte-tecnico/manuales-de-soporte-tecnico/";
                                certificadovalido = false;
                            }
                        }

                    }
                }
            }
            // True only when Verify passed on the local-check path, or when OCSP gave an answer
            // other than "0" or "1".
            return certificadovalido;


        }
        /// <summary>
        /// Permite confirmar si el estado de un certificado es revocado
        /// </summary>
        /// <param name="cer">Certificado al cual se desea realizar la confirmación del estado</param>
        /// <param name="iisuer">Arreglo de bytes del certificado intermedio</param>
        /// <param name="response">Respuesta de la funcion</param>
        /// <returns>Estado del certificado (true el certificado es valido, false el estado no se puede corfirmar)</returns>
        [Obsolete("Valido hasta el cambio de CA")]
        public static bool VeificaOCSP(X509Certificate2 cer, byte[] iisuer, ref string response)
        {

            // Follows the three-argument overload step by step, with a single issuer certificate
            // and the two-argument OcspClient. Here "1" means the certificate's issuer differs
            // from that one issuer.
            X509CertificateParser cerP = new X509CertificateParser();
            Org.BouncyCastle.X509.X509Certificate iisuerCert = cerP.ReadCertificate(iisuer);


            Org.BouncyCastle.X509.X509Certificate certificate = DotNetUtilities.FromX509Certificate(cer);


            string respuesta = OcspClient(certificate, iisuerCert);
            bool _continue = false;
            bool certificadovalido = true;
            if (respuesta == "0")
                _continue = true;
            else if (respuesta == "1")
            {
                response = "No es firmante de confianza";
                _continue = true;
            }
            else
            {
                if (respuesta == "2")
                {
                    response = "El certificado se encuentra vencido";
                    return false;
                }
                else
                {
                    if (!checkCertificateLorvoro(cer))
                    {
                        try
                        {
                            APILorvoro.InformacionFirmantes.InformacionFirmantes informacionFirmantes = new APILorvoro.InformacionFirmantes.InformacionFirmantes();
                            informacionFirmantes.Url = "https://requests.ca-provider.example/SSPS/Servicios/InformacionFirmantes.asmx";
                            informacionFirmantes.InformacionFirmantesM(cer.SerialNumber.ToString(), cer.IssuerName.ToString(), cer.Subject, cer.NotBefore, cer.NotAfter);

                        }
                        catch { }
                    }


                    string respuestaX = OcspRequest(certificate, iisuerCert);

                    if (respuestaX == "0")
                        _continue = true;
                    else
                    {
                        if (respuestaX == "1")
                        {
                            response = "El certificado se encuentra revocado";
                            return false;
                        }
                        else
                            response = respuestaX;
                    }
                }
            }
            if (_continue)
            {
                if (!checkCertificateLorvoro(cer))
                {
                    try
                    {
                        APILorvoro.InformacionFirmantes.InformacionFirmantes informacionFirmantes = new APILorvoro.InformacionFirmantes.InformacionFirmantes();
                        informacionFirmantes.Url = "https://requests.ca-provider.example/SSPS/Servicios/InformacionFirmantes.asmx";
                        informacionFirmantes.InformacionFirmantesM(cer.SerialNumber.ToString(), cer.IssuerName.Name.ToString(), cer.Subject.ToString(), cer.NotBefore, cer.NotAfter);
                    }
                    catch
                    {
                    }
                }

                // On this path the outcome rests on Verify alone; when it fails, the first-status
                // checks only choose among the unknown-status, revoked, expired and installation
                // messages, and all of them return false.
                if (cer.Verify())
                {
                    response = "Verificación satisfactoria";
                }
                else
                {
                    if (checkRevocation(cer, X509ChainStatusFlags.RevocationStatusUnknown))
                    {
                        response = "Pendiente la instalación de certificados revocados raíz CA y CRL\n\nPara mayor información puede ingresar a www.ca-provider.example/soporte-tecnico/manuales-de-soporte-tecnico/";
                        certificadovalido = false;
                    }
                    else
                    {
                        if (checkRevocation(cer, X509ChainStatusFlags.Revoked))
                        {
                            response = "El certificado se encuentra revocado";
                            certificadovalido = false;
                        }
                        else
                        {
                            if (!certificate.IsValidNow)
                            {
                                response = "El certificado se encuentra vencido";
                                certificadovalido = false;
                            }
                            else
                            {
                                response = "Pendiente la instalación de certificados revocados raíz CA y CRL\n\nPara mayor información puede ingresar a www.ca-provider.example/soporte-tecnico/manuales-de-soporte-tecnico/";
                                certificadovalido = false;
                            }
                        }

                    }
                }
            }
            return certificadovalido;


        }

        /// <summary>
        /// Checks the dates of the certificate and issuer and whether
        /// the certificate was issued by it
        /// </summary>
        /// <param name="certToVerify">Certificate to check</param>
        /// <param name="issuerCert">Issuer certificate</param>
        /// <returns>Certificate status</returns>
        [Obsolete("Valido hasta el cambio de CA")]
        public static String OcspClient(Org.BouncyCastle.X509.X509Certificate certToVerify, Org.BouncyCastle.X509.X509Certificate issuerCert)
        {
            try
            {

                // The certificate is checked first, then the issuer. Returns "2" if either has
                // expired, "0" if either is not yet valid, "1" if the issuer's subject does not
                // match the certificate's issuer, and "Ok" otherwise.
                certToVerify.CheckValidity();
                issuerCert.CheckValidity();

                X509Name subjectCert = certToVerify.IssuerDN;
                X509Name subjectIssuerCert = issuerCert.SubjectDN;

                if (!subjectIssuerCert.Equivalent(subjectCert))
                {
                    return "1";

                }
            }
            catch (Org.BouncyCastle.Security.Certificates.CertificateExpiredException)
            {

                return "2";
            }
            catch (CertificateNotYetValidException)
            {
                return "0";
            }
            catch (OcspException)
            {
                return "0";
            }

            return "Ok";

        }

    }
}
