/*
 * Answers CRL requests from a list supplied at construction, without using the url argument. One
 * method returns the first issuer-matching CRL; the other returns every CRL's encoding.
 */
using System;
using Org.BouncyCastle.X509;
using System.Collections.Generic;

namespace iTextSharpCert.text.pdf.security {
    [Serializable]
    public class CrlClientCached : ICrlClient {
        List<X509Crl> crls = new List<X509Crl>();

        public CrlClientCached(List<X509Crl> crls) {
            this.crls = crls;
        }
        
        public byte[] GetEncoded(X509Certificate checkCert, string url) {
            foreach (X509Crl crl in crls) {
                // Compares the CRL issuer with the certificate's issuer, so the first matching CRL
                // in list order wins.
                if (crl.IssuerDN.Equals(checkCert.IssuerDN)) {
                    return crl.GetEncoded();
                }
            }
            // Null means no cached CRL has the certificate's issuer.
            return null;
        }
        
        public ICollection<byte[]> GetEncoded1(X509Certificate checkCert, string url) {
            List<byte[]> bytes = new List<byte[]>();
            // No certificate filtering here.
            foreach (X509Crl bt in crls) {
                bytes.Add(bt.GetEncoded());
            }
            return bytes;
        }
    }
}
