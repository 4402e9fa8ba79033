using co.com.lorvoro.kronos.exception;
using System;

namespace co.com.lorvoro.kronos.authentications
{
    /// <summary>
    /// Authentication with OW or AF CertiToken for request a timestamp
    /// </summary>
    public class TSACertiTokenAuthentication : TSAAuthentication
    {

        /// <summary>
        /// Public properties with no checks; validate is the only place their content is enforced.
        /// </summary>
        public string user { get; set; }

        public string password { get; set; }

        public string serialCertificate { get; set; }

        public string issuer { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="user">User's id for certitoken</param>
        /// <param name="password">User's password for certitoken</param>
        /// <param name="serialCertificate">The serial's certificate as is define in CertiTokenManager Console</param>
        /// <param name="issuer">the issuer certificate as is define in CertiTokenManager Console</param>
        public TSACertiTokenAuthentication(String user, String password, String serialCertificate, String issuer)
        {
            this.user = user;
            this.password = password;
            this.serialCertificate = serialCertificate;
            this.issuer = issuer;
        }

        public void validate()
        {
            // Each field must be non-null and non-empty, and the first failing field decides the
            // message.
            if (!(this.user != null && !"".Equals(this.user)))
            {
                throw new KronosException("El usuario de autenticación de TrustedX no puede estar vació.");
            }
            if (!(this.password != null && !"".Equals(this.password)))
            {
                throw new KronosException("La contraseña de autenticación de TrustedX no puede estar vació.");
            }
            if (!(this.serialCertificate != null && !"".Equals(this.serialCertificate)))
            {
                throw new KronosException("El serial del certificado de TrustedX no puede estar vació.");
            }
            if (!(this.issuer != null && !"".Equals(this.issuer)))
            {
                throw new KronosException("El emisor del certificado de TrustedX no puede estar vació.");
            }
        }

        /// <summary>
        /// Never returns false: an invalid state throws from validate instead.
        /// </summary>
        public bool isValid()
        {
            this.validate();
            return true;
        }

    }
}
