using co.com.lorvoro.kronos.exception;
using co.com.lorvoro.kronos.utils;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Tsp;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.X509.Store;
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using X509Certificate = System.Security.Cryptography.X509Certificates.X509Certificate;

namespace co.com.lorvoro.kronos.response
{
    /// <summary>
    /// Class TSR. 
    /// </summary>
    [Serializable]
    public class TSR
    {
        /// <summary>
        /// Gets or sets the TSR response.
        /// </summary>
        /// <value>TSRResponseBC</value>
        public TimeStampResponse TSRResponseBC
        {
            get
            {
                return this.TsrResponseBC;
            }
            set
            {
                this.TsrResponseBC = value;
            }
        }      

        /// <summary>
        /// Gets or sets the name of the tsa.
        /// </summary>
        /// <value>The name of the tsa.</value>
        public string TsaName
        {
            get
            {
                return this.tsaName;
            }
            set
            {
                this.tsaName = value;
            }
        }

        /// <summary>
        /// Gets or sets the tsa public key.
        /// </summary>
        /// <value>The tsa public key.</value>
        public byte[] TsaPublicKey
        {
            get
            {
                return this.tsaPublicKey;
            }
            set
            {
                this.tsaPublicKey = value;
            }
        }

        /// <summary>
        /// Gets or sets the tsa key algorithm.
        /// </summary>
        /// <value>The tsa key algorithm.</value>
        public string TsaKeyAlgorithm
        {
            get
            {
                return this.tsaKeyAlgorithm;
            }
            set
            {
                this.tsaKeyAlgorithm = value;
            }
        }

        /// <summary>
        /// Gets or sets the tsa certificate.
        /// </summary>
        /// <value>The tsa certificate.</value>
        public X509Certificate TsaCertificate
        {
            get
            {
                return this.tsaCertificate;
            }
            set
            {
                this.tsaCertificate = value;
            }
        }

        /// <summary>
        /// Gets or sets the hashed MSG.
        /// </summary>
        /// <value>The hashed MSG.</value>
        public byte[] HashedMsg
        {
            get
            {
                return this.hashedMsg;
            }
            set
            {
                this.hashedMsg = value;
            }
        }

        /// <summary>
        /// Gets or sets the TSR time stamp response.
        /// </summary>
        /// <value>The TSR time stamp response.</value>
        public byte[] TSRStampResponse
        {
            get
            {
                return this.TsrStampResponse;
            }
            set
            {
                this.TsrStampResponse = value;
            }
        }

        /// <summary>
        /// Gets or sets the TSR time stamp token.
        /// </summary>
        /// <value>The TSR time stamp token.</value>
        public byte[] TSRStampToken
        {
            get
            {
                return this.TsrStampToken;
            }
            set
            {
                this.TsrStampToken = value;
            }
        }

        /// <summary>
        /// Gets or sets the hash algorithm oid.
        /// </summary>
        /// <value>The hash algorithm oid.</value>
        public String HashAlgorithmOid
        {
            get
            {
                return this.hashAlgorithmOid;
            }
            set
            {
                this.hashAlgorithmOid = value;
            }
        }

        /// <summary>
        /// Gets or sets the hash algorithm.
        /// </summary>
        /// <value>The hash algorithm.</value>
        public String HashAlgorithm
        {
            get
            {
                return this.hashAlgorithm;
            }
            set
            {
                this.hashAlgorithm = value;
            }
        }

        /// <summary>
        /// Gets or sets the nonce.
        /// </summary>
        /// <value>The nonce.</value>
        public BigInteger Nonce
        {
            get
            {
                return this.nonce;
            }
            set
            {
                this.nonce = value;
            }
        }

        /// <summary>
        /// Gets or sets the policy id.
        /// </summary>
        /// <value>The policy id.</value>
        public String PolicyId
        {
            get
            {
                return this.policyId;
            }
            set
            {
                this.policyId = value;
            }
        }

        /// <summary>
        /// Gets or sets the serial number.
        /// </summary>
        /// <value>The serial number.</value>
        public BigInteger SerialNumber
        {
            get
            {
                return this.serialNumber;
            }
            set
            {
                this.serialNumber = value;
            }
        }

        /// <summary>
        /// Gets or sets the time stamp.
        /// </summary>
        /// <value>The time stamp.</value>
        public DateTime TimeStamp
        {
            get
            {
                return this.timeStamp;
            }
            set
            {
                this.timeStamp = value;
            }
        }

        private TimeStampResponse TsrResponseBC = null;

        private String tsaName = null;

        private byte[] tsaPublicKey = null;

        private String tsaKeyAlgorithm = null;

        private X509Certificate tsaCertificate = null;

        private byte[] hashedMsg = null;

        private byte[] TsrStampResponse = null;

        private byte[] TsrStampToken = null;

        private String hashAlgorithmOid = null;

        private String hashAlgorithm = null;

        private BigInteger nonce = null;

        private String policyId = null;

        private BigInteger serialNumber = null;

        private List<X509Certificate> lstCertificates = new List<X509Certificate>();

        private DateTime timeStamp;

        /// <summary>
        /// Construtor TSR
        /// </summary>
        /// <param name="asn">asn of Timestamp response</param>
        public TSR(Byte[] asn)
        {
            // Any parse failure of the bytes is reported as T114, so the caller does not get the
            // library exception.
            TimeStampResponse tsr = null;
            try
            {
                tsr = new TimeStampResponse(asn);
            }
            catch (System.Exception e)
            {
                throw new KronosException(KronosException.getMessage("T114"));
            }
            this.initialize(tsr);
        }

        /// <summary>
        /// Construtor TSR
        /// </summary>
        /// <param name="response">Bouncastle response</param>
        public TSR(TimeStampResponse response)
        {
            this.initialize(response);
        }

        private void initialize(TimeStampResponse response)
        {
            // The response is stored before the token check, so the field is set even when
            // construction then throws.
            this.TsrResponseBC = response;
            // Check if token is not null
            var timeStampToken = response.TimeStampToken;

            // A response with no token, such as a rejection, fails with T111 plus the status text.
            if (timeStampToken == null)
            {
                throw new KronosException(KronosException.getMessage("T111") + " " + response.GetStatusString());
            }

            var tsi = timeStampToken.TimeStampInfo;
            try
            {
                // Both the full response and the token are kept in encoded form so each can be
                // stored or checked later on its own.
                this.TsrStampResponse = this.TsrResponseBC.GetEncoded();
            }
            catch (System.IO.IOException e)
            {
                throw new KronosException(KronosException.getMessage("T116") + " " + response.GetStatusString());
            }
            try
            {
                this.TsrStampToken = timeStampToken.GetEncoded();
            }
            catch (System.IO.IOException e)
            {
                throw new KronosException(KronosException.getMessage("T116") + " " + response.GetStatusString());
            }

            this.serialNumber = tsi.SerialNumber;

            this.hashAlgorithmOid = tsi.MessageImprintAlgOid;
            // The readable algorithm name comes from the OID; the OID is kept as well.
            this.hashAlgorithm = TimeStampConstants.getAlgorithm(this.hashAlgorithmOid);
            this.hashedMsg = tsi.GetMessageImprintDigest();
            this.nonce = tsi.Nonce;

            // GenTime is shifted back by a fixed five hours, so TimeStamp is not in UTC. For
            // example, 17:00 in GenTime gives 12:00.
            this.timeStamp = tsi.GenTime.AddHours(-5);

            this.policyId = tsi.Policy;

            // Get TSA certificate
            var iter = timeStampToken.GetCertificates("Collection").GetMatches(null).GetEnumerator();
            // Solo el certificado con uso extendido de estampado de tiempo llena los campos de la TSA;
            // los de la cadena (CA) se saltan. Si no hay ninguno, esos campos quedan nulos.
            while (iter.MoveNext())
            {
                var cert = (Org.BouncyCastle.X509.X509Certificate)iter.Current;
                try
                {
                    // Get the extended key usage extension if it exists
                    Asn1OctetString str = ((X509ExtensionBase)cert).GetExtensionValue(X509Extensions.ExtendedKeyUsage);
                    if (str == null || !ExtendedKeyUsage.GetInstance(Asn1Object.FromByteArray(str.GetOctets())).HasKeyPurposeId(KeyPurposeID.IdKPTimeStamping))
                    {
                        continue;
                    }

                    // The certificate is converted to the .NET type so callers do not need
                    // BouncyCastle types for it.
                    tsaCertificate = DotNetUtilities.ToX509Certificate(cert);

                    // Llave pública del certificado de la TSA y el OID de su algoritmo.
                    tsaPublicKey = tsaCertificate.GetPublicKey();
                    tsaKeyAlgorithm = tsaCertificate.GetKeyAlgorithm();
                    tsaName = tsaCertificate.Subject;
                }
                catch (System.Exception e)
                {
                    throw new KronosException(KronosException.getMessage("T117"));
                }
            }
        }


    }
}
