/*
 * Holds one result message as three strings (a code, a text and a trace), read and written through
 * paired get and set methods, and marked serializable.
 */
using System;

namespace co.com.lorvoro.commons
{
    [Serializable()]
    public class MessageResponse
    {

        private String codigo;
        private String mensaje;
        /// <summary>
        /// Stays null until setTrace is called, since nothing here gives it a value.
        /// </summary>
        private String trace;

        public String getCodigo()
        {
            return codigo;
        }

        public String getMensaje()
        {
            return mensaje;
        }

        public String getTrace()
        {
            return trace;
        }

       
        public void setTrace(String trace)
        {
            this.trace = trace;
        }

        public void setCodigo(String codigo)
        {
            this.codigo = codigo;
        }

        public void setMensaje(String mensaje)
        {
            this.mensaje = mensaje;
        }

    }
}
