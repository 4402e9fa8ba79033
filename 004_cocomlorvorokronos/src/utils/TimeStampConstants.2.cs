using System;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using co.com.lorvoro.kronos.exception;

namespace co.com.lorvoro.kronos.utils
{
    [Serializable] 
    public class TimeStampConstants
    {

        public const int OK = 0;
        public const int DIFFERENT_FILE_HASH = 1;
        public const int DIFFERENT_CERT_HASH = 2;
        public const int DIFFERENT_CERT_ID = 3;
        public const int DIFFERENT_CERT_NAME = 4;
        public const int FOREIGN_SIGNATURE = 5;
        public const int INVALID_CERT_FORMAT = 6;
        public const int UNKNOWN_ERROR = 7;
        public const int INVALID_ALGORITHM = 8;
        public const int CMS_ERROR = 9;
        public const int EXPIRED_KEY_SIGNATURE = 10;
        public const int CERTIFICATE_NOT_YET_VALID = 11;
        public const int INVALID_REQUEST_ALGORITHM = 12;
        public const int INVALID_REQUEST_POLICY = 13;
        public const int INVALID_REQUEST_EXTENSIONS = 14;
        public const int INVALID_REQUEST_DIGEST_LENGHT = 15;
        public const int INVALID_REQUEST_NONCE = 16;
        public const int REQUEST_MALFORMED = 17;
        public const int NO_TOKEN_FOUND_BUT_EXPECTED = 18;
        public const int NO_CERTIFICATE_EXPECTED_BUT_FOUND = 19;
        public const int CERTIFICATE_EXPECTED_BUT_NOT_FOUND = 20;
		public const int CERTIFICATE_REVOKED = 21;

        public const String VERSION = "version";
        public const String REQ_POLICY = "reqPolicy";
        public const String NONCE = "nonce";
        public const String CERT_REQ = "certReq";
        public const String IMPRINT_HASH_ALGORITHM = "hashAlgorithm";
        public const String IMPRINT_HASHED_MESSAGE = "hashedMessage";
        public const String EXTENSIONS = "extensions";

        public const String MD5 = "MD5";
        public const String SHA_1 = "SHA-1";
        public const String SHA_256 = "SHA-256";
        public const String SHA_384 = "SHA-384";
        public const String SHA_512 = "SHA-512";
        public const String oidMD5 = "1.2.840.113549.2.5";
        public const String oidSHA1 = "1.3.14.3.2.26";
        public const String oidSHA256 = "2.16.840.1.101.3.4.2.1";
        public const String oidSHA384 = "2.16.840.1.101.3.4.2.2";
        public const String oidSHA512 = "2.16.840.1.101.3.4.2.3";
        public String TIME_STAMP_REQ = "timeStampReq";
        public String CRL = "crl";

        public const String DATE = "time";
        public const String SERIAL_NUMBER = "serialNumber";
        public const String ORDERING = "ordering";
        public const String TAG_GENERAL_NAME = "tagGeneralName";
        public const String GENERAL_NAME = "generalName";
        public const String POLICY_ID = "policyID";
        public const String ACCURACY_SECONDS = "seconds";
        public const String ACCURACY_MICROS = "micros";
        public const String ACCURACY_MILLIS = "millis";

        public const int GRANTED = 0;
        public const int GRANTED_WITH_MODS = 1;
        public const int REJECTION = 2;
        public const int WAITING = 3;
        public const int REVOCATION_WARNING = 4;
        public const int REVOCATION_NOTIFICATION = 5;

        public const int BAD_ALG = 0;
        public const int BAD_REQUEST = 2;
        public const int BAD_DATA_FORMAT = 5;
        public const int TIME_NOT_AVAILABLE = 14;
        public const int UNACCEPTED_POLICY = 15;
        public const int UNACCEPTED_EXTENSIONS = 16;
        public const int ADD_INFO_NOT_AVAILABLE = 17;
        public const int SYSTEM_FAILURE = 25;

        public const String KEYSTORE_PATH = "path";
        public const String KEYSTORE_BYTE = "bytes";
        public const String KEYSTORE = "keyStore";
        public const String KEYSTORE_PASSWORD = "password";
        public const String KEYSTORE_ALIAS = "alias";
        public const String CERTIFICATE = "certificate";

        public static String getOIDAlgorithm(String algorithmName)
        {
            if (MD5.Equals(algorithmName))
            {
                return oidMD5;
            }
            else if (SHA_1.Equals(algorithmName))
            {
                return oidSHA1;
            }
            else if (SHA_256.Equals(algorithmName))
            {
                return oidSHA256;
            }
            else if (SHA_384.Equals(algorithmName))
            {
                return oidSHA384;
            }
            else if (SHA_512.Equals(algorithmName))
            {
                return oidSHA512;
            }
            else
                throw new KronosException(KronosException.getMessage("T105") + " " + algorithmName);
        }

        public static HashAlgorithm getHasHAlgorithm(String algorithmName)
        {
            switch (algorithmName.ToUpper())
            {
                case SHA_1: return new SHA1Managed();
                case SHA_256: return new SHA256Managed();
                case SHA_384: return new SHA384Managed();
                case SHA_512: return new SHA512Managed();
                case MD5: return new MD5CryptoServiceProvider();
                default:
                    throw new KronosException(KronosException.getMessage("T105") + " " + algorithmName);
            }
        }

		public static String getAlgorithm(String algorithmOID)
		{
			if (oidMD5.Equals(algorithmOID))
			{
				return MD5;
			}
            else if (oidSHA1.Equals(algorithmOID))
			{
				return SHA_1;
			}
            else if (oidSHA256.Equals(algorithmOID))
			{
				return SHA_256;
			}
            else if (oidSHA384.Equals(algorithmOID))
			{
				return SHA_384;
			}
            else if (oidSHA512.Equals(algorithmOID))
			{
				return SHA_512;
			}
			else
				throw new KronosException(KronosException.getMessage("T105") + " " + algorithmOID);
		}
    }

}
