using System;
using co.com.lorvoro.kronos.exception;

namespace co.com.lorvoro.kronos.authentications
{
    /// <summary>
    /// Authentication with WS-Security for request a timestamp
    /// </summary>
    [Serializable]
    public class TSAWSTAuthentication : TSAAuthentication
    {
        /// <summary>
        /// User's id for the WS.
        /// </summary>
        private String username;

        /// <summary>
        /// User's password for the WS.
        /// </summary>
        private String password;

        /// <summary>
        /// Name of the wsdl for the WS.
        /// </summary>
        private String wSDLNameService;

        /// <summary>
        /// Namespace of the WS.
        /// </summary>
        private String webServiceNamespace;

        /// <summary>
        /// Url of the WS.
        /// </summary>
        private String urlService;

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
        /// Gets or sets the name of the WSDL service.
        /// </summary>
        /// <value>The name of the WSDL service.</value>
        public String WSDLNameService
        {
            get
            {
                return this.wSDLNameService;
            }
            set
            {
                this.wSDLNameService = value;
            }
        }

        /// <summary>
        /// Gets or sets the web service namespace.
        /// </summary>
        /// <value>The web service namespace.</value>
        public String WebServiceNamespace
        {
            get
            {
                return this.webServiceNamespace;
            }
            set
            {
                this.webServiceNamespace = value;
            }
        }

        /// <summary>
        /// Gets or sets the URL service.
        /// </summary>
        /// <value>The URL service.</value>
        public String UrlService
        {
            get
            {
                return this.urlService;
            }
            set
            {
                this.urlService = value;
            }
        }


        /// <summary>
        /// Construtor TSAWSTAuthentication
        /// </summary>
        /// <param name="username">User's id for the authentication in WST Sign.</param>
        /// <param name="password">User's password for the authentication in WST Sign.</param>
        /// <param name="webServiceNamespace">Namespace of the Web Service.</param>
        /// <param name="WSDLNameService">Name of the WSDL of the Web Service.</param>
        /// <param name="urlService">Url of the Web Service.</param>
        public TSAWSTAuthentication(String username, String password, String webServiceNamespace,
                                    String WSDLNameService, String urlService)
        {
            // Fields are only stored here; nothing is checked until validate is called.
            this.webServiceNamespace = webServiceNamespace;
            this.wSDLNameService = WSDLNameService;
            this.urlService = urlService;
            this.username = username;
            this.password = password;
        }

        /// <summary>
        /// Validate if user and password is not null.
        /// </summary>
        /// <exception cref="KronosException"></exception>
        public void validate()
        {
            // Only username and password are checked, and only for null, so empty strings pass.
            // Namespace, WSDL name and URL are not checked.
            if (!(this.username != null && this.password != null))
            {
                throw new KronosException(KronosException.getMessage("T101"));
            }
        }

    }
}
