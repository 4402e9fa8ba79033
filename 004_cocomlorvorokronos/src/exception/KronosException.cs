using co.com.lorvoro.commons.messages;
using System;
using System.Collections.Generic;

namespace co.com.lorvoro.kronos.exception
{
    /// <summary>
    /// Class KronosException.
    /// </summary>
    [Serializable]
    public class KronosException : System.Exception
    {
        /// <summary>
        /// Método para obtener el mensaje de un código de error.
        /// </summary>
        /// <param name="codigo">The codigo.</param>
        /// <returns>System.String.</returns>
        public static String getMessage(String codigo)
        {
            // Message lookup never throws: any failure returns a fallback text that still carries
            // the code, so it can be used inside a throw expression.
            try
            {               
                return GetMessageFromResource.consultarMensajeRespuesta(codigo);

               
            }
            catch (NullReferenceException exc)
            {
                return "No se puede cargar el archivo de configuraciOn de errores (NullPointerException) : " + codigo;
            }
            catch (System.Exception exc)
            {
                return "No se puede cargar el archivo de configuraciOn de errores (MissingResourceException) : " + codigo;
            }
        }

        /// <summary>
        /// Método que devuelve la traza del Stack.
        /// </summary>
        /// <param name="aThrowable">The a throwable.</param>
        /// <returns>String.</returns>
        public static String getStackTrace(System.Exception aThrowable)
        {
            // Returns null for an exception that was never thrown.
            return aThrowable.StackTrace;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="KronosException"/> class.
        /// </summary>
        /// <param name="texto">The texto.</param>
        public KronosException(String texto)
            : base(texto)
        {
        }

    }
}
