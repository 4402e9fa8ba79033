using System;
using co.com.lorvoro.kronos.exception;

namespace co.com.lorvoro.kronos.authentications
{
    /// <summary>
    /// Authentication for request a timestamp without user or password.
    /// </summary>
    [Serializable]
    public class TSAWithoutAuthentication : TSAAuthentication
    {
        /// <summary>
        /// Validate the authentication.
        /// </summary>
        public void validate()
        {
        }


    }
}
