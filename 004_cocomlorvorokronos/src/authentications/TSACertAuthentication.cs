using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.X509;
using System;
using System.IO;
using co.com.lorvoro.kronos.exception;

namespace co.com.lorvoro.kronos.authentications
{
    /// <summary>
    /// Authentication with x.509 certificate for request a timestamp
    /// </summary>
    [Serializable]
    public class TSACertAuthentication : TSAAuthentication
    {
        /// <summary>
        /// Digital certificate in bytes.
        /// </summary>
        private byte[] certificateBytes;
        /// <summary>
        /// Digital certificate´s password.
        /// </summary>
        private String passwordCertificate;
        /// <summary>
        /// Digital certificate pkcs12's format.
        /// </summary>
        private Pkcs12Store certificatePkcs12;
        /// <summary>
        /// Digital certificate in x509 format.
        /// </summary>
        private X509Certificate certificate;
        /// <summary>
        /// Variable for type authentication.
        /// </summary>
        private int typeAuthentication;
        /// <summary>
        /// Private Key
        /// </summary>
        private AsymmetricKeyEntry privateKey;
        /// <summary>
        /// Alias name in certificate.
        /// </summary>
        private String alias;
        /// <summary>
        /// Digital certificate in system format (Microsoft).
        /// </summary>
        private System.Security.Cryptography.X509Certificates.X509Certificate2 sSX509Certificate;

        /// <summary>
        /// Gets or sets the certificate bytes.
        /// </summary>
        /// <value>The certificate bytes.</value>
        public byte[] CertificateBytes
        {
            get { return this.certificateBytes; }
            set { this.certificateBytes = value; }
        }

        /// <summary>
        /// Gets or sets the password certificate.
        /// </summary>
        /// <value>The password certificate.</value>
        public String PasswordCertificate
        {
            get { return this.passwordCertificate; }
            set { this.passwordCertificate = value; }
        }

        /// <summary>
        /// Gets or sets the certificate pkcs12.
        /// </summary>
        /// <value>The certificate pkcs12.</value>
        public Pkcs12Store CertificatePkcs12
        {
            get { return this.certificatePkcs12; }
            set { this.certificatePkcs12 = value; }
        }

        /// <summary>
        /// Gets or sets the certificate.
        /// </summary>
        /// <value>The certificate.</value>
        public X509Certificate Certificate
        {
            get { return this.certificate; }
            set { this.certificate = value; }
        }


        /// <summary>
        /// Gets or sets the private key.
        /// </summary>
        /// <value>The private key.</value>
        public AsymmetricKeyEntry PrivateKey
        {
            get { return this.privateKey; }
            set { this.privateKey = value; }
        }

        /// <summary>
        /// Gets or sets the SSX509 certificate.
        /// </summary>
        /// <value>The SSX509 certificate.</value>
        public System.Security.Cryptography.X509Certificates.X509Certificate2 SSX509Certificate
        {
            get { return this.sSX509Certificate; }
            set { this.sSX509Certificate = value; }
        }

        /// <summary>
        /// Construtor TSACertAuthentication
        /// </summary>
        /// <param name="certificateBytes">Certificado digital en bytes.</param>
        /// <param name="passwordCertificate">Password del certificado digital.</param>
        /// <param name="alias">Si el certificado tiene varios alias puede definir el alias del certificado a utilizar (OPCIONAL).</param>
        public TSACertAuthentication(byte[] certificateBytes, String passwordCertificate, String alias)
        {
            this.typeAuthentication = 1;
            this.certificateBytes = certificateBytes;
            this.passwordCertificate = passwordCertificate;
            this.alias = alias;
        }

        /// <summary>
        /// Construtor TSACertAuthentication
        /// </summary>
        /// <param name="certificate">Certificado digital en formato pkcs12 (Bouncastle)</param>
        /// <param name="privateKey">Llave privada del certificado digital</param>
        public TSACertAuthentication(Pkcs12Store certificate, AsymmetricKeyEntry privateKey)
        {
            this.typeAuthentication = 2;
            this.certificatePkcs12 = certificate;
            this.privateKey = privateKey; 
        }

        /// <summary>
        /// Construtor TSACertAuthentication
        /// </summary>
        /// <param name="sSX509Certificate">Certificado digital en system x509Certificate2 (Microsoft)</param>
        public TSACertAuthentication(System.Security.Cryptography.X509Certificates.X509Certificate2 sSX509Certificate)
        {
            this.typeAuthentication = 3;
            this.sSX509Certificate = sSX509Certificate;
        }

        /// <summary>
        /// Validate the authentication.
        /// </summary>
        /// <exception cref="KronosException"></exception>
        public void validate()
        {
            // The value set by the constructor selects which checks run; any other value passes
            // without a check.
            if (this.typeAuthentication == 1)
            {
                // Bytes and password must both be non-null and non-empty before the PKCS#12 store
                // is opened.
                if (this.certificateBytes == null || this.certificateBytes.Length == 0 || this.passwordCertificate == null || this.passwordCertificate.Length == 0)
                {
                    throw new KronosException(KronosException.getMessage("T101"));
                }
                try
                {
                    MemoryStream b = new MemoryStream(this.certificateBytes);
                    // The password is passed as a char array because the BouncyCastle store
                    // constructor takes one; a wrong password surfaces as an exception caught
                    // below.
                    this.certificatePkcs12 = new Pkcs12Store(b, this.passwordCertificate.ToCharArray());


                    // With no alias given, the first alias the store enumerates is used, and it is
                    // kept in the field for later calls.
                    if (this.alias == null || this.alias.Length == 0)
                    {
                        var ie = this.certificatePkcs12.Aliases.GetEnumerator();
                        // The result of MoveNext is not checked, so an empty store leaves Current
                        // unset and the failure falls to the general catch below.
                        ie.MoveNext();
                        this.alias = (String)ie.Current;
                    }

                    // The certificate and key are read under the same alias so they belong to one
                    // entry.
                    this.certificate = this.certificatePkcs12.GetCertificate(this.alias).Certificate;
                    this.privateKey = this.certificatePkcs12.GetKey(this.alias);

                    // A PKCS#12 entry can hold a certificate without a key; signing needs the key,
                    // so that case is rejected here.
                    if (this.privateKey == null)
                    {
                        throw new KronosException(KronosException.getMessage("T102") + " El certificado digital no tiene llave privada.");
                    }
                }
                catch (System.Security.Cryptography.CryptographicException e)
                {
                    // Each catch maps a library failure to the T102 message with its own detail
                    // text, so callers only see KronosException.
                    throw new KronosException(KronosException.getMessage("T102") + " Error al tratar de acceder al certificado X509Certificate.");
                }
                catch (System.IO.IOException e)
                {
                    throw new KronosException(KronosException.getMessage("T102") + " Error al tratar de leer el certificado con el password ingresado.");
                }
                catch (System.Exception e)
                {
                    throw new KronosException(KronosException.getMessage("T102") + " Error al tratar de acceder al certificado X509Certificate.");
                }
            }
            else
            {
                if (this.typeAuthentication == 2)
                {
                    // This branch checks the certificate field, which the store-and-key
                    // constructor leaves unset, so the check fails unless Certificate was assigned
                    // beforehand.
                    if (this.certificate == null)
                    {
                        throw new KronosException(KronosException.getMessage("T102") + " el X509Certificate no puede ser nulo.");
                    }
                    if (this.privateKey == null)
                    {
                        throw new KronosException(KronosException.getMessage("T102") + " la llave privada no puede ser nula.");
                    }
                }
                else
                {
                    if (this.typeAuthentication == 3)
                    {
                        if (this.sSX509Certificate == null)
                        {
                            throw new KronosException(KronosException.getMessage("T102") + " el X509Certificates no puede ser nulo.");
                        }
                    }
                }
            }
        }

    }
}
