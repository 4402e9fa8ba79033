using System;

namespace co.com.lorvoro.listCertificate
{
    /// <summary>
    /// Periodo de validez de un certificado: desde NotBefore hasta NotAfter.
    /// </summary>
    public class Validity
    {
        public DateTime NotBefore;
        public DateTime NotAfter;

        public Validity(DateTime notBefore, DateTime notAfter)
        {
            this.NotBefore = notBefore;
            this.NotAfter = notAfter;
        }
    }
}
