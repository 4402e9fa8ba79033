using System;
using co.com.lorvoro.kronos.exception;

namespace co.com.lorvoro.kronos.authentications
{
    /// <summary>
    /// Authentication with user and password for request a timestamp.
    /// </summary>
    [Serializable]
    public class TSAUserPassAuthentication : TSAAuthentication
    {
        /// <summary>
        /// Usuario del servicio.
        /// </summary>
        private String username;
        /// <summary>
        /// Password del usuario del servicio.
        /// </summary>
        private String password;

        /// <summary>
        /// Gets or sets the username.
        /// </summary>
        /// <value>The username.</value>
        public String Username
        {
            get
            {
                return this.username;
            }
            set
            {
                this.username = value;
            }
        }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        /// <value>The password.</value>
        public String Password
        {
            get
            {
                return this.password;
            }
            set
            {
                this.password = value;
            }
        }

        /// <summary>
        /// Construtor TSAUserPassAuthentication
        /// </summary>
        /// <param name="username">User's id for authentication in the service.</param>
        /// <param name="password">User's password for authentication in the service.</param>
        public TSAUserPassAuthentication(String username, String password)
        {
            // Values are stored as given; validate decides whether they are acceptable.
            this.username = username;
            this.password = password;
        }

        /// <summary>
        /// Validate the authentication.
        /// </summary>
        /// <exception cref="KronosException"></exception>
        public void validate()
        {
            // Only null is rejected, so empty strings pass this check.
            if (!(this.username != null && this.password != null))
            {
                throw new KronosException(KronosException.getMessage("T101"));
            }
        }

    }
}
