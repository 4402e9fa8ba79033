using System;
using System.Configuration;

namespace co.com.lorvoro.lorvoroException.core
{
    /// <summary>
    /// Class to represent a specialized exception which show a code and a decription of errors
    /// that can be generated into the process of signing. 
    /// </summary>
    public class LorvoroException : Exception
    {
        /// <summary>
        /// Attribute that hold the code of error
        /// </summary>
        private int errorCode;
        /// <summary>
        /// Atribute to hold a description about of error
        /// </summary>
        private String errorDescription;

        /// <summary>
        /// Constructor of the LorvoroException class
        /// </summary>
        /// <param name="errorCode">the digital signature error code</param>
        /// <param name="inner">The exception that is the cause of the current exception. If the inner parameter is not a null reference, 
        /// the current exception is raised in a catch block that handles the inner exception.</param>
        public LorvoroException(int errorCode, Exception inner)
            : base("Excepción de generación de firma digital", inner)
        {
            // When the description lookup fails, the caller receives a different exception with
            // code -1 whose inner exception is the lookup failure rather than the inner passed in.
            try
            {
                this.errorCode = errorCode;
                // The description is read from appSettings using the code as the key, so code 12
                // reads the entry with key "12". A code with no entry leaves the description null.
                this.errorDescription = ConfigurationManager.AppSettings.Get(this.errorCode + "");

            }
            catch (ConfigurationErrorsException e)
            {
                // Every catch rethrows through the string constructor, which does no configuration
                // lookup, so rethrowing cannot recurse.
                throw new LorvoroException("No se puede retornar la descripción del código de error dado.", e);
            }
            catch (ArgumentOutOfRangeException e)
            {
                throw new LorvoroException("Indice especificado fuera de los límites especificados.", e);
            }
            catch (Exception e)
            {
                throw new LorvoroException("Excepción no contralada por el proyecto de manejo de excepciones.", e);
            }
        }

        /// <summary>
        /// Constructor of the LorvoroException class
        /// </summary>
        /// <param name="errorCode">the digital signature error code</param>
        /// <param name="customMessages">custom message of error</param>
        /// <param name="inner">The exception that is the cause of the current exception. If the inner parameter is not a null reference, 
        /// the current exception is raised in a catch block that handles the inner exception.</param>
        public LorvoroException(int errorCode, String[] customMessages, Exception inner)
            : base("Excepción de generación de firma digital", inner)
        {
            try
            {
                this.errorCode = errorCode;
                this.errorDescription = ConfigurationManager.AppSettings.Get(this.errorCode + "");
                // Placeholders are filled by position, so "{0}" takes customMessages[0]. With
                // ["a.p12"], "Archivo {0}" becomes "Archivo a.p12". This is a plain text Replace,
                // so placeholders with no matching message stay as they are.
                for (int i = 0; i < customMessages.Length; i++) {
                    // A missing description or a null customMessages array makes this loop throw,
                    // and the general catch reports it as code -1.
                    this.errorDescription = this.errorDescription.Replace("{" + i + "}", customMessages[i]);
                }

            }
            catch (ConfigurationErrorsException e)
            {
                throw new LorvoroException("No se puede retornar la descripción del código de error dado.", e);
            }
            catch (ArgumentOutOfRangeException e)
            {
                throw new LorvoroException("Indice especificado fuera de los límites especificados.", e);
            }
            catch (Exception e)
            {
                throw new LorvoroException("Excepción no contralada por el proyecto de manejo de excepciones.", e);
            }
        }

        /// <summary>
        /// Constructor of the LorvoroException class
        /// </summary>
        /// <param name="errorDescription">the error description</param>
        /// <param name="inner">The exception that is the cause of the current exception. If the inner parameter is not a null reference, 
        /// the current exception is raised in a catch block that handles the inner exception.</param>
        public LorvoroException(String errorDescription, Exception inner)
            : base("Excepción de generación de firma digital - Lectura de archivo de propiedades de errores", inner)
        {
            // -1 marks a description supplied directly rather than read from configuration.
            this.errorCode = -1;
            this.errorDescription = errorDescription;
        }

        /// <summary>
        /// Property that represent the error code
        /// </summary>
        public int ErrorCode
        {
            get { return errorCode; }
            set { errorCode = value; }
        }

        /// <summary>
        /// Property that represent the error description
        /// </summary>
        public String ErrorDescription
        {
            get { return errorDescription; }
            set { errorDescription = value; }
        }

    }
}
