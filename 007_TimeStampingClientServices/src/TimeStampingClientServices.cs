/*
 * Defines the shared vocabulary of a time-stamping client: string keys for the Hashtable
 * arguments, integer result codes, request/response file extensions and hash algorithm names.
 * getOid turns one of those algorithm names into the Bouncy Castle TSP identifier string.
 * TimeStampExtension holds one extension as an OID, a critical flag and a private byte copy. The
 * interface lays out the client flow: build a TSQ from a file path, raw content or a precomputed
 * hash, send it to get a TSR (or do both in one call), then check the TSR against content or a
 * hash for an int result.
 */
using System;
using System.Collections;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

#pragma warning disable CS8618
#pragma warning disable CS9113

namespace TimeStampingClientServices
{
    /// <summary>
    /// String constants act as keys or names, while int constants are result codes covering every
    /// value from 0 to 22 exactly once, with OK at zero.
    /// </summary>
    public class TimeStampConstants
    {
        public const string ACCURACY_MICROS = "micros";
        public const string ACCURACY_MILLIS = "millis";
        public const string ACCURACY_SECONDS = "seconds";
        public const string CERT_REQ = "certReq";
        public const string CERTIFICATE = "certificate";
        public const int CERTIFICATE_EXPECTED_BUT_NOT_FOUND = 20;
        public const int CERTIFICATE_NOT_YET_VALID = 11;
        public const int CERTIFICATE_REVOKED = 21;
        public const int CMS_ERROR = 9;
        public const string CRL = "crl";
        public const int DIFFERENT_CERT_HASH = 2;
        public const int DIFFERENT_CERT_ID = 3;
        public const int DIFFERENT_CERT_NAME = 4;
        public const int DIFFERENT_FILE_HASH = 1;
        public const int EXPIRED_KEY_SIGNATURE = 10;
        /// <summary>
        /// Extensions for stored request and response files respectively.
        /// </summary>
        public const string EXT_REQUEST = ".tsq";
        public const string EXT_RESPONSE = ".tsr";
        public const string EXTENSIONS = "extensions";
        public const string FAIL_INFO = "failInfo";
        public const int FOREIGN_SIGNATURE = 5;
        public const string IMPRINT_HASH_ALGORITHM = "impHashAlg";
        public const string IMPRINT_HASHED_MESSAGE = "impHashedMsg";
        public const int INVALID_ALGORITHM = 8;
        public const int INVALID_CERT_FORMAT = 6;
        public const int INVALID_REQUEST_ALGORITHM = 12;
        public const int INVALID_REQUEST_DIGEST_LENGHT = 15;
        public const int INVALID_REQUEST_EXTENSIONS = 14;
        public const int INVALID_REQUEST_HASHED_MSG = 22;
        public const int INVALID_REQUEST_NONCE = 16;
        public const int INVALID_REQUEST_POLICY = 13;
        public const string KEYSTORE_ALIAS = "alias";
        public const string KEYSTORE_PASSWORD = "password";
        public const string KEYSTORE_PATH = "path";
        /// <summary>
        /// Algorithm names are lowercase and hyphenated, the form getOid compares against after
        /// normalizing its input.
        /// </summary>
        public const string MD5 = "md5";
        public const int NO_CERTIFICATE_EXPECTED_BUT_FOUND = 19;
        public const int NO_TOKEN_FOUND_BUT_EXPECTED = 18;
        public const string NONCE = "nonce";
        public const int OK = 0;
        public const string ORDERING = "ordering";
        public const string POLICY_ID = "policyID";
        public const string REQ_POLICY = "reqPolicy";
        public const int REQUEST_MALFORMED = 17;
        public const string SERIAL_NUMBER = "serialNumber";
        public const string SHA_1 = "sha-1";
        public const string SHA_224 = "sha-224";
        public const string SHA_256 = "sha-256";
        public const string SHA_384 = "sha-384";
        public const string SHA_512 = "sha-512";
        public const string STATUS = "status";
        public const string STATUS_CODE = "statusCode";
        public const string TIME = "time";
        public const string TIME_STAMP_REQ = "timeStampReq";
        public const string TSA_KEY_ALGORITHM = "tsaKeyAlgorithm";
        public const string TSA_NAME = "tsaName";
        public const string TSA_NAME2 = "tsaName2";
        public const string TSA_PUBLIC_KEY = "tsaPublicKey";
        public const int UNKNOWN_ERROR = 7;
        public const string VERSION = "version";

        /// <summary>
        /// Maps a hash algorithm name to its TSP OID string by exact comparison after
        /// normalization; any name not among the six listed throws rather than returning a default.
        /// </summary>
        public static string getOid(string algorithmName)
        {
            // Case and surrounding spaces are ignored, so " SHA-256 " matches SHA_256, but
            // "sha256" without the hyphen matches nothing and throws.
            algorithmName = algorithmName.ToLower().Trim();

            if (algorithmName == MD5)
                return Org.BouncyCastle.Tsp.TspAlgorithms.MD5;
            else if (algorithmName == SHA_1)
                return Org.BouncyCastle.Tsp.TspAlgorithms.Sha1;
            else if (algorithmName == SHA_224)
                return Org.BouncyCastle.Tsp.TspAlgorithms.Sha224;
            else if (algorithmName == SHA_256)
                return Org.BouncyCastle.Tsp.TspAlgorithms.Sha256;
            else if (algorithmName == SHA_384)
                return Org.BouncyCastle.Tsp.TspAlgorithms.Sha384;
            else if (algorithmName == SHA_512)
                return Org.BouncyCastle.Tsp.TspAlgorithms.Sha512;
            else
                throw new Exception("Unknown Algorithm Name: " + algorithmName);
        }
    }

    /// <summary>
    /// Immutable from outside: the byte value is copied on the way in and on the way out.
    /// </summary>
    class TimeStampExtension
    {
        private bool critical;
        private string oid;
        private byte[] value;

        public TimeStampExtension(string oid, bool critical, byte[] value)
        {
            // Copying here means later changes to the caller's array do not alter this extension.
            this.value = (byte[])value.Clone();
            this.oid = oid;
            this.critical = critical;
        }

        public string getOid()
        {
            return oid;
        }

        /// <summary>
        /// Returns a fresh copy each call so callers cannot modify the stored bytes; a null value
        /// is passed back as null.
        /// </summary>
        public byte[] getValue()
        {
            if (value != null)
                return (byte[])value.Clone();
            else return null;
        }

        public bool isCritical()
        {
            return critical;
        }
    }

    public interface TimeStampProvider
    {
        /// <summary>
        /// Combined build-and-send; signed is passed through the same as in sendStampRequest.
        /// </summary>
        TSR generateAndSendStampRequest(byte[] fileContent, Hashtable clientInfo, bool signed);

        TSR generateAndSendStampRequest(string filePath, Hashtable clientInfo, bool signed);

        TSQ generateStampRequest(string filePath, Hashtable clientInfo);

        TSQ generateStampRequest(byte[] fileContent, Hashtable clientInfo);

        /// <summary>
        /// Takes an already computed hash instead of content, skipping the hashing step the other
        /// overloads need.
        /// </summary>
        TSQ generateStampRequestHash(byte[] hashFileContent, Hashtable clientInfo);

        TSR sendStampRequest(TSQ request, bool signed);

        /// <summary>
        /// Verification reports its outcome as an int, and additionalInfo is a Hashtable in the
        /// same style as clientInfo.
        /// </summary>
        int verifyFileStamp(byte[] fileContent, TSR stamp, Hashtable additionalInfo);

        int verifyFileStamp(string filePath, TSR stamp, Hashtable additionalInfo);

        int verifyHashStamp(byte[] fileHash, TSR stamp, Hashtable additionalInfo);

        byte[] getHash(byte[] byteArray);
    }
}
