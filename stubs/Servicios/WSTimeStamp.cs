// Stand-in: servicio SOAP de estampado detrás de DorraRen.WSTimeStamp.WSTimeStampService. GenerarTokenEstampaTiempo
// valida usuario y contraseña (los de /tsa-basica), estampa el SHA-256 de los bytes con la misma TSA y devuelve el
// token en respuestaSolicitudToken; con credenciales erradas responde un SOAP Fault.
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Tsp;

namespace Servicios
{
    public static class WSTimeStamp
    {
        private const string Ns = "http://wstimestamp.dorraren/";

        public static void Atender(HttpListenerContext ctx)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(new MemoryStream(Servidor.Cuerpo(ctx)));
            Func<string, string> valor = nombre => doc.GetElementsByTagName(nombre, Ns)[0].InnerText;
            string cuerpo;
            if (!Tsa.Autorizado(valor("user"), valor("password")))
            {
                ctx.Response.StatusCode = 500;
                cuerpo = "<soap:Fault><faultcode>soap:Client</faultcode><faultstring>Usuario o contraseña no válidos.</faultstring></soap:Fault>";
            }
            else
            {
                TimeStampRequestGenerator peticion = new TimeStampRequestGenerator();
                peticion.SetCertReq(true);
                byte[] hash = SHA256.Create().ComputeHash(Convert.FromBase64String(valor("bytes")));
                TimeStampResponse tsr = Tsa.Sellar(peticion.Generate(TspAlgorithms.Sha256, hash, new BigInteger(64, new SecureRandom())).GetEncoded());
                cuerpo = "<GenerarTokenEstampaTiempoResponse xmlns=\"" + Ns + "\"><GenerarTokenEstampaTiempoResult><token>"
                    + Convert.ToBase64String(tsr.TimeStampToken.GetEncoded()) + "</token></GenerarTokenEstampaTiempoResult></GenerarTokenEstampaTiempoResponse>";
            }
            Servidor.Responder(ctx, Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
                + cuerpo + "</soap:Body></soap:Envelope>"), "text/xml; charset=utf-8");
        }
    }
}
