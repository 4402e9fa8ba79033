/*
 * Holds the settings for one time-stamp request: the TSA endpoint, an optional policy OID, the
 * bytes to stamp with a flag saying whether they are already a digest, the digest algorithm name
 * and an authentication object. Both constructors fall back to "SHA-256" when no algorithm name is
 * given. validate() must pass before the object is used. TimeStampObject calls it in its
 * constructor and may later swap the bytes for their digest through setBytesToStamp.
 */
using System;
using Org.BouncyCastle.Asn1;
using co.com.lorvoro.kronos.response;
using co.com.lorvoro.kronos.exception;


namespace co.com.lorvoro.kronos
{
    [Serializable] 
    public class TSAProperties
    {
        private String url;
        private String policyOID;
        private byte[] bytesToStamp;
        private bool isHash = false;
        private String tsaAlgorithm;

        private TSAAuthentication authentication;


        public String Url { get { return url; } set { url = value; } }

        public String PolicyOID { get { return policyOID; } set { policyOID = value; } }

        public byte[] getBytesToStamp()
        {
           return bytesToStamp;
        }

        /// <summary>
        /// Sets the bytes and the digest flag in one call so the two always agree. Passing false
        /// means stampObject will hash the bytes with TSAAlgorithm before sending them.
        /// </summary>
        public void setBytesToStamp(byte[] bytesToStamp, bool isHash)
        {
            this.bytesToStamp = bytesToStamp;
            this.isHash = isHash;
        }

        public bool IsHash { get { return isHash; } set { isHash = value; } }   

        public String TSAAlgorithm { get { return tsaAlgorithm; } set { tsaAlgorithm = value; } }

       

        public TSAAuthentication Authentication { get { return authentication; } set { authentication = value; } }

        public TSAProperties(String URL, String policyOID, byte[] bytesToStamp, bool isHash, String hashAlgorithm, TSAAuthentication authentication)
        {
            this.authentication = authentication;
            this.bytesToStamp = bytesToStamp;
            this.isHash = isHash;
            this.policyOID = policyOID;
            url = URL;
            // A null or empty name both select SHA-256. Any other text is kept as given and is
            // only checked later, when it is mapped to a digest object or an OID.
            if (hashAlgorithm == null || hashAlgorithm.Length == 0)
            {
                tsaAlgorithm = "SHA-256";
            }
            else
            {
                tsaAlgorithm = hashAlgorithm; 
            }
        }


        /// <summary>
        /// Leaves bytesToStamp null, so validate() fails with T103 until setBytesToStamp supplies
        /// the data.
        /// </summary>
        public TSAProperties(String URL, String policyOID, String TSAAlgorithm, TSAAuthentication authentication)
        {
            this.authentication = authentication;          
            this.policyOID = policyOID;
            url = URL;           
            if (TSAAlgorithm == null || TSAAlgorithm.Length == 0)
            {
                tsaAlgorithm = "SHA-256";
            }
            else
            {
                tsaAlgorithm = TSAAlgorithm;                
            }

        }

    
/**
 * Método que valida que las propiedades requeridas para realizarle la invocación 
 * la TSA estén definidas. De lo contrario lanza anomalía.
 * 
 * @throws KronosException Lanza anomalía cuando alguna propiedad requerida no está definida.
 */
    public void validate()
    {
        if (authentication == null)
        {
            throw new KronosException(KronosException.getMessage("T103") + " El tipo de autenticacion TSAAuthentication no puede ser nulo.");
        }

        if (bytesToStamp == null || bytesToStamp.Length == 0)
        {
            throw new KronosException(KronosException.getMessage("T103") + " Los bytes a estampar no pueden estar vacíos.");
        }

        if (url == null || url.Length == 0)
        {
            throw new KronosException(KronosException.getMessage("T103") + " La URL de la TSA no puede estar vacía");
        }

        // The null checks run first, so the authentication's own validate() is reached only with a
        // non-null object and with the bytes and URL present.
        authentication.validate();
    }

 }
}
