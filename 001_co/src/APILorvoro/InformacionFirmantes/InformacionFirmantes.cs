using System;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;

namespace APILorvoro.InformacionFirmantes
{
    /// <summary>
    /// Cliente SOAP del servicio InformacionFirmantes.asmx, que recibe los datos del certificado de un
    /// firmante emitido por otra entidad.
    /// </summary>
    [WebServiceBinding(Name = "InformacionFirmantesSoap", Namespace = "http://tempuri.org/")]
    public class InformacionFirmantes : SoapHttpClientProtocol
    {
        [SoapDocumentMethod("http://tempuri.org/InformacionFirmantesM", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void InformacionFirmantesM(string serial, string issuer, string subject, DateTime notBefore, DateTime notAfter)
        {
            Invoke("InformacionFirmantesM", new object[] { serial, issuer, subject, notBefore, notAfter });
        }
    }
}
