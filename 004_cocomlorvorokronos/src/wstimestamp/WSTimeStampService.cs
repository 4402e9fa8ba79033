using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace DorraRen.WSTimeStamp
{
    /// <summary>
    /// Cliente SOAP del servicio de estampado de tiempo WSTimeStamp.
    /// </summary>
    [WebServiceBinding(Name = "WSTimeStampServiceSoapBinding", Namespace = WSTimeStampService.Ns)]
    public class WSTimeStampService : SoapHttpClientProtocol
    {
        internal const string Ns = "http://wstimestamp.dorraren/";

        /// <summary>
        /// Solicita la estampa de tiempo de los bytes con el usuario y la contraseña del servicio.
        /// </summary>
        [SoapDocumentMethod("", RequestNamespace = Ns, ResponseNamespace = Ns, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public respuestaSolicitudToken GenerarTokenEstampaTiempo(string user, string password, [XmlElement(DataType = "base64Binary")] byte[] bytes)
        {
            return (respuestaSolicitudToken)Invoke("GenerarTokenEstampaTiempo", new object[] { user, password, bytes })[0];
        }
    }

    /// <summary>
    /// Respuesta de GenerarTokenEstampaTiempo: la estampa de tiempo (RFC 3161) de los bytes enviados.
    /// </summary>
    [XmlType(Namespace = WSTimeStampService.Ns)]
    public class respuestaSolicitudToken
    {
        [XmlElement(DataType = "base64Binary")]
        public byte[] token;
    }
}
