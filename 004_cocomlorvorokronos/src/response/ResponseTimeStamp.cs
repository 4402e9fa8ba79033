using co.com.lorvoro.commons.response;
using System;

namespace co.com.lorvoro.kronos.response
{
    /// <summary>
    /// Class ResponseTimeStamp.
    /// </summary>
    [Serializable]
    public class ResponseTimeStamp : ProcessResponse
    {
        /// <summary>
        /// Respuesta del Timestamp de una consulta
        /// </summary>
        /// <value>La respuesta del timestamp.</value>
        private TSR responseTSR;

        /// <summary>
        /// Gets the response TSR.
        /// </summary>
        /// <returns>TSR.</returns>
        public TSR getResponseTSR()
        {
            // Null until setResponseTSR is called.
            return this.responseTSR;
        }

        /// <summary>
        /// Sets the response TSR.
        /// </summary>
        /// <param name="responseTSR">The response TSR.</param>
        public void setResponseTSR(TSR responseTSR)
        {
            this.responseTSR = responseTSR;
        }
    }
}
