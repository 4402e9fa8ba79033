/*
 * Looks up a response message text by key in the application's appSettings section.
 */
using System;
using System.Configuration;
using System.Runtime.CompilerServices;

namespace co.com.lorvoro.commons.messages
{
    
    [Serializable()]
    public class GetMessageFromResource
    {

        public static string consultarMensajeRespuesta(String key)
        {
            try
            {
                return ConfigurationManager.AppSettings.Get(key);

            } catch (Exception e)
            {
                
                // Failures are returned as text with the exception message appended rather than
                // thrown.
                return "No se puede cargar el archivo de configuracion de errores (NullPointerException) : " + e.Message;

            }
               
        }
    }
}
