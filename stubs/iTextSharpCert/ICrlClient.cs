// Stand-in: la interfaz ICrlClient de iTextSharp (firma de PDF), que ningún paquete sirve con este
// espacio de nombres; solo el miembro que CrlClientCached implementa.
using Org.BouncyCastle.X509;

namespace iTextSharpCert.text.pdf.security {
    public interface ICrlClient {
        byte[] GetEncoded(X509Certificate checkCert, string url);
    }
}
