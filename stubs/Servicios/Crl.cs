// Stand-in: publicación de CRL (RFC 5280) de la CA, en lugar del servidor de CRL real.
// /crl: CRL de Intermedia Demo firmada con su llave, con los seriales de Servidor.Revocados;
// /crl/raiz.crl: CRL de Lorvoro1 Demo (la raíz), sin revocados.
using System;
using System.Net;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.X509.Extension;

namespace Servicios
{
    public static class Crl
    {
        /// <summary>Fecha de revocación de los seriales revocados (la CRL y el OCSP dan la misma).</summary>
        public static readonly DateTime FechaRevocacion = new DateTime(2025, 6, 1, 0, 0, 0, DateTimeKind.Utc);

        public static void Atender(HttpListenerContext ctx)
        {
            bool raiz = ctx.Request.Url.AbsolutePath.EndsWith("/raiz.crl");
            AsymmetricKeyParameter llave;
            X509Certificate ca;
            Servidor.Cargar(raiz ? "raiz" : "intermedia", out llave, out ca);
            X509V2CrlGenerator generador = new X509V2CrlGenerator();
            generador.SetIssuerDN(ca.SubjectDN);
            // Fechas fijas (hasta el fin de la CA): la misma lista de revocados da la misma CRL, que puede quedar
            // instalada en el almacén de mono (~/.config/.mono/certs/CA/*.crl) sin vencer.
            generador.SetThisUpdate(FechaRevocacion);
            generador.SetNextUpdate(ca.NotAfter);
            generador.AddExtension(X509Extensions.AuthorityKeyIdentifier, false, new AuthorityKeyIdentifier(SubjectKeyIdentifier.GetInstance(X509ExtensionUtilities.FromExtensionValue(ca.GetExtensionValue(X509Extensions.SubjectKeyIdentifier))).GetKeyIdentifier()));
            generador.AddExtension(X509Extensions.CrlNumber, false, new CrlNumber(BigInteger.One));
            if (!raiz)
                foreach (string serial in Servidor.Revocados)
                    generador.AddCrlEntry(new BigInteger(serial.Trim(), 16), FechaRevocacion, CrlReason.KeyCompromise);
            Servidor.Responder(ctx, generador.Generate(new Asn1SignatureFactory("SHA256WithRSA", llave)).GetEncoded(), "application/pkix-crl");
        }
    }
}
