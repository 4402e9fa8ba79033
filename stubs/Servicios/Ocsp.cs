// Stand-in: respondedor OCSP (RFC 6960) de la CA, en lugar del servicio OCSP real.
// Responde por la CA emisora Intermedia Demo, firmado con su llave (ca/intermedia.p12), con el CertID
// de cada petición: good, revoked (seriales de Servidor.Revocados) o unknown (otro emisor o un
// serial que la CA no emitió).
using System;
using System.Net;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Ocsp;
using Org.BouncyCastle.X509;

namespace Servicios
{
    public static class Ocsp
    {
        /// <summary>Seriales emitidos por la CA Intermedia Demo: 0x1003 (TSA) a 0x1006 (cliente de estampado).</summary>
        private static readonly BigInteger PrimerSerial = BigInteger.ValueOf(0x1003), UltimoSerial = BigInteger.ValueOf(0x1006);

        /// <summary>/ocsp: POST application/ocsp-request, responde application/ocsp-response.</summary>
        public static void Atender(HttpListenerContext ctx)
        {
            AsymmetricKeyParameter llave;
            X509Certificate ca;
            Servidor.Cargar("intermedia", out llave, out ca);
            OcspReq peticion;
            try { peticion = new OcspReq(Servidor.Cuerpo(ctx)); }
            catch (Exception)
            {
                Servidor.Responder(ctx, new OCSPRespGenerator().Generate(OcspRespStatus.MalformedRequest, null).GetEncoded(), "application/ocsp-response");
                return;
            }
            BasicOcspRespGenerator generador = new BasicOcspRespGenerator(ca.GetPublicKey());
            foreach (Req req in peticion.GetRequestList())
                generador.AddResponse(req.GetCertID(), Estado(req.GetCertID(), ca));
            BasicOcspResp basica = generador.Generate(new Asn1SignatureFactory("SHA256WithRSA", llave), new[] { ca }, DateTime.UtcNow);
            Servidor.Responder(ctx, new OCSPRespGenerator().Generate(OcspRespStatus.Successful, basica).GetEncoded(), "application/ocsp-response");
        }

        private static CertificateStatus Estado(CertificateID id, X509Certificate ca)
        {
            BigInteger serial = id.SerialNumber;
            if (!new CertificateID(id.HashAlgOid, ca, serial).Equals(id) || serial.CompareTo(PrimerSerial) < 0 || serial.CompareTo(UltimoSerial) > 0)
                return new UnknownStatus();
            if (Array.Exists(Servidor.Revocados, s => new BigInteger(s.Trim(), 16).Equals(serial)))
                return new RevokedStatus(Crl.FechaRevocacion, CrlReason.KeyCompromise);
            return CertificateStatus.Good;
        }
    }
}
