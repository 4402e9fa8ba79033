/*
 * Builds OCSP requests for a certificate, sends them by HTTP POST either directly or through a
 * proxy, and turns the reply into a short result string. The methods chain like this:
 * LoadCertificate reads the certificate and its issuer, VerifyCertificates checks them, GetOscpUrl
 * finds the responder address, GenerateOcspRequest builds the request, GenerateHttpRequest sends
 * it and ProcessOcspResponse reads the reply. The request and the response check each build a
 * CertificateID from the issuer certificate and the serial number with the same algorithm
 * identifier, so the two IDs can be compared. The class keeps no state beyond constants, so calls
 * share only their arguments. File, network and certificate failures are raised as OcspException
 * with Spanish messages. Response processing reports its outcome through return codes instead of
 * exceptions.
 */
using System;
using System.IO;
using System.Net;
using System.Collections;
using System.Collections.Generic;
using System.Security;
using System.Threading;

using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Ocsp;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Asn1.Utilities;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.Ocsp;
using OcspRespGenerator = Org.BouncyCastle.Ocsp.OcspRespStatus;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Security.Certificates;
namespace co.com.lorvoro.toVerifyObject.core
{
    public class OcspUtils
    {
        /// <summary>
        /// These Spanish messages become the message of the OcspException thrown when a file,
        /// network or certificate step fails.
        /// </summary>
        private const String ERROR_ID_CERT = "Error obteniendo el identificador del certificado que se desea verificar.\n\n";
        private const String ERROR_IO_SERVER = "Error leyendo o escribiendo datos en la conexión con el servidor OCSP\r\n.";
        private const String ERROR_MALFORMED_REQUEST = "Error: Petición inválida.\n\n";
        private const String ERROR_INTERNAL = "Error: Problema interno en el servidor OCSP.\n\n";
        private const String ERROR_TRY_LATER = "Error: Intente de nuevo más tarde.\n\n";
        private const String ERROR_SIG_REQUIRED = "Error: La petición debe estar firmada.\n\n";
        private const String ERROR_UNAUTHORIZED = "Error: Debe autenticarse con el servidor OCSP.\n\n";
        private const String ERROR_INVALID_SIGNATURE = "La firma de la respuesta no es válida.\n\n";
        private const String ERROR_INVALID_CERT_SIGNATURE = "La firma del certificado a verificar no es válida.\n\n";
        private const String ERROR_INVALID_KEY = "La llave pública del emisor no es válida.\n\n";
        private const String ERROR_INVALID_ALG = "El algoritmo utilizado para la  firma del certificado no es válido.\n\n";
        private const String ERROR_DIFFERENT_ID = "El identificador del certificado que se obtuvo en la respuesta no corresponde con el certificado que se desea verificar.\n\n";
        private const String ERROR_PROCESS_RESPONSE = "Se produjo un error en el procesamiento de la respuesta OCSP.\n\n";
        private const String ERROR_INVALID_PROVIDER = "Proveedor incorrecto.\n\n";
        private const String ERROR_CERT_CREATION = "Error creando el objeto certificado en el sistema.\n\n";
        private const String ERROR_CERT_FILE = "Error al leer el archivo del certificado.\n\n";
        private const String ERROR_URL_OCSP = "Error leyendo el archivo del certificado para obtener la URL del servidor OCSP.\n\n";
        private const String ERROR_READ_AIA = "Error obteniendo el Acceso a la información de autoridad.\n\n";
        private const String ERROR_CERT_EXPIRED = "Alguno de los certificados ha exipirado.\n\n";
        private const String ERROR_CERT_NOT_YET_VALID = "Alguno de los certificados todavía no es válido.\n\n";
        private const String ERROR_READ_CERT = "Error al leer algún certificado.\r\n";
        private const String VALID_SIGNATURE = "La firma de la respuesta es válida.\n\n";
        private const String CERT_STATUS_GOOD = "Estado del certificado: good.\n\n";
        private const String CERT_STATUS_REVOKED = "Estado del certificado: revoked.\n\n";
        private const String CERT_STATUS_UNKNOWN = "Estado del certificado: unknown.\n\n";
        private const String TIME_LIMIT_EXCEEDED = "Límite de tiempo de espera excedido: ";
        private const String MILISECONDS = " milisegundos.\n\n";
        private const String X509 = "X.509";
        /// <summary>
        /// This is the OCSP-signing extended key usage OID as a dotted string.
        /// IsAuthorizedResponder looks for it in the entries returned by GetExtendedKeyUsage.
        /// </summary>
        private const String EXTENDED_OCSP_SIGNING = "1.3.6.1.5.5.7.3.9";
        /// <summary>
        /// The limit is measured in DateTime ticks, which are 100 ns each, so 300,000,000 ticks is
        /// 30 seconds. Both ProcessOcspResponse overloads use it as the largest allowed gap between
        /// a response's thisUpdate and the current UTC time.
        /// </summary>
        private static readonly int TimeLimit = 300000000;

        // Methods
        public OcspUtils()
        {
        }

        public X509Certificate LoadCertificate(string path)
        {
            // Only IOException is wrapped here. FileNotFoundException derives from it, so a
            // missing file also surfaces as OcspException with the certificate-file message.
            try
            {
                X509CertificateParser parser = new X509CertificateParser();
                // The using block closes the file whether parsing succeeds or throws.
                using (FileStream stream = new FileStream(path, FileMode.Open))
                {
                    X509Certificate certificate = parser.ReadCertificate(stream);
                    return certificate;
                }
            }
            catch (IOException exception)
            {
                throw new OcspException(ERROR_CERT_FILE, exception);
            }
        }

        public OcspReq GenerateOcspRequest(X509Certificate certToVerify, X509Certificate issuerCert)
        {
            // The string is the algorithm identifier CertificateID uses to hash the issuer's name
            // and public key. Both ProcessOcspResponse overloads rebuild the expected ID with the
            // same identifier, so the IDs stay comparable.
            CertificateID id = new CertificateID("1.3.14.3.2.26", issuerCert, certToVerify.SerialNumber);
            OcspReqGenerator generator = new OcspReqGenerator();
            generator.AddRequest(id);
            BigInteger nonce = BigInteger.ValueOf(new DateTime().Ticks);
            // X509Extensions takes an ordered OID list plus a table from OID to extension, so each
            // OID added to the list needs a matching entry in the table.
            ArrayList list = new ArrayList();
            Hashtable table = new Hashtable();
            list.Add(OcspObjectIdentifiers.PkixOcsp);
            // The extension value is an octet string wrapping another octet string built from this
            // fixed byte table.
            Asn1OctetString str = new DerOctetString(new DerOctetString(new byte[] { 1, 3, 6, 1, 5, 5, 7, 0x30, 1, 1 }));
            // Passing false marks the extension as non-critical.
            table.Add(OcspObjectIdentifiers.PkixOcsp, new X509Extension(false, str));
            generator.SetRequestExtensions(new X509Extensions(list, table));
            return generator.Generate();
        }

        /// <summary>
        /// This overload builds the same single-entry request as the one above, taking the serial
        /// number directly instead of reading it from a certificate object.
        /// </summary>
        public OcspReq GenerateOcspRequest(BigInteger serialNumber, X509Certificate issuerCert)
        {
            CertificateID id = new CertificateID("1.3.14.3.2.26", issuerCert, serialNumber);
            OcspReqGenerator generator = new OcspReqGenerator();
            generator.AddRequest(id);
            BigInteger nonce = BigInteger.ValueOf(new DateTime().Ticks);
            ArrayList list = new ArrayList();
            Hashtable table = new Hashtable();
            list.Add(OcspObjectIdentifiers.PkixOcsp);
            Asn1OctetString str = new DerOctetString(new DerOctetString(new byte[] { 1, 3, 6, 1, 5, 5, 7, 0x30, 1, 1 }));
            table.Add(OcspObjectIdentifiers.PkixOcsp, new X509Extension(false, str));
            generator.SetRequestExtensions(new X509Extensions(list, table));
            return generator.Generate();
        }

        //Get url de Autoridad de certificacion
        public string GetOscpUrl(X509Certificate certToVerify)
        {
            string url;
            // The helper returns null both when the extension is absent and when reading it fails.
            // An empty list means the extension held no OCSP entries. All three cases give null
            // here.
            List<string> odcsUrls = GetAuthorityInformationAccessOcspUrl(certToVerify);
            if (odcsUrls == null)
            {
                return null;
            }
            if (odcsUrls.Count == 0)
            {
                return null;
            }
            // When the certificate lists several OCSP responders, only the first is used.
            url = odcsUrls[0];
            return url;
        }

        public List<string> GetAuthorityInformationAccessOcspUrl(X509Certificate certToVerify)
        {
            List<string> ocspUrls = new List<string>();
            try
            {
                //Get AuthorityInfoAccess value for certificate 
                Asn1Object obj2 = GetExtensionValue(certToVerify, X509Extensions.AuthorityInfoAccess.Id);
                // A certificate without an Authority Information Access extension gives null
                // rather than an empty list.
                if (obj2 == null)
                {
                    return null;
                }
                AuthorityInformationAccess access = AuthorityInformationAccess.GetInstance(obj2);
                foreach (AccessDescription ad in access.GetAccessDescriptions())
                {
                    //Solo las entradas OCSP (no las de CA Issuers)
                    if (!ad.AccessMethod.Equals(AccessDescription.IdADOcsp))
                        continue;
                    // The code assumes each OCSP access location holds an IA5String name, as a URI
                    // name does. Any other kind of name makes GetInstance throw, and the catch
                    // below turns that into a null result for the whole list.
                    GeneralName location = ad.AccessLocation;
                    //Conversion del valor de Name en GeneralName en la AIA a IA5String 
                    //y conversion a String
                    ocspUrls.Add(((DerStringBase)DerIA5String.GetInstance(location.Name)).GetString());
                }
            }
            catch (Exception)
            {
                return null;
            }
            return ocspUrls;
        }

        //Get extension value of certificate by oid
        protected static Asn1Object GetExtensionValue(X509Certificate certToVerify, string oid)
        {
            if (certToVerify == null)
            {
                return null;
            }

            // The extension value arrives as an OCTET STRING. GetOctets unwraps it to the DER
            // encoding of the extension itself, and the null-conditional yields null when the
            // certificate lacks the OID.
            byte[] bytes = certToVerify.GetExtensionValue(new DerObjectIdentifier(oid))?.GetOctets();
            if (bytes == null)
            {
                return null;
            }
            // Only the first ASN.1 object in the unwrapped bytes is read and returned.
            Asn1InputStream stream1 = new Asn1InputStream(bytes);
            return stream1.ReadObject();

        }

        public OcspResp GenerateHttpRequest(OcspReq request, string ocspServer)
        {
            try
            {
                OcspResp response = null;
                // Any failure in this method, including a bad URL, the 7000 ms timeout or an HTTP
                // error status, is caught below and rethrown as OcspException.
                HttpWebRequest ocspRequest = (HttpWebRequest)WebRequest.Create(ocspServer);
                ocspRequest.Timeout = 7000;
                ocspRequest.Method = "POST";
                ocspRequest.ContentType = "application/ocsp-request";
                // ContentLength must equal the number of bytes written next, so both are taken
                // from GetEncoded.
                ocspRequest.ContentLength = request.GetEncoded().Length;
                ocspRequest.Accept = "application/ocsp-response";
                Stream outputStream = ocspRequest.GetRequestStream();
                outputStream.Write(request.GetEncoded(), 0, request.GetEncoded().Length);
                // The request stream has to be closed before GetResponse, because closing it
                // finishes sending the POST body.
                outputStream.Close();
                HttpWebResponse ocspResponse = (HttpWebResponse)ocspRequest.GetResponse();
                Stream inputStream = ocspResponse.GetResponseStream();
                // OcspResp parses the DER response straight from the HTTP stream. The stream is
                // closed only after parsing, and only on success.
                response = new OcspResp(inputStream);
                inputStream.Close();
                return response;
            }
            catch (Exception e)
            {
                throw (new OcspException(ERROR_IO_SERVER, e));
            }
        }

        /// <summary>
        /// This proxy variant sets no explicit timeout, and it catches only IOException. A
        /// FormatException from an invalid port string, or a WebException, propagates unwrapped.
        /// </summary>
        public OcspResp GenerateHttpRequest(OcspReq ocspRequest, string ocspServer, string proxyServer, string proxyPort, bool proxyAuthentication, string proxyUser, string proxyPassword)
        {
            try
            {
                OcspResp ocspResponse = null;

                // Credentials are attached to the proxy only when proxyAuthentication is true.
                // Otherwise the user and password arguments are ignored.
                WebProxy proxy = new WebProxy(proxyServer, int.Parse(proxyPort)); if (proxyAuthentication)
                {
                    proxy.Credentials = new NetworkCredential(proxyUser, proxyPassword);
                }

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(ocspServer);
                request.Proxy = proxy;
                request.Method = "POST";
                request.ContentType = "application/ocsp-request";
                request.ContentLength = ocspRequest.GetEncoded().Length;
                request.Accept = "application/ocsp-response";
                Stream outputStream = request.GetRequestStream();
                outputStream.Write(ocspRequest.GetEncoded(), 0, ocspRequest.GetEncoded().Length);
                outputStream.Close();

                HttpWebResponse httpResponse = (HttpWebResponse)request.GetResponse();
                Stream inputStream = httpResponse.GetResponseStream();
                ocspResponse = new OcspResp(inputStream);
                inputStream.Close();
                return ocspResponse;
            }
            catch (IOException e)
            {
                throw (new OcspException(ERROR_IO_SERVER, e));
            }
        }

        /// <summary>
        /// The return codes are: "0" for a non-successful status, a failed signature, a mismatched
        /// ID, a stale response or an unknown status; "1" for revoked; "Validacion Satisfactoria"
        /// for good. Any status not listed in the switch returns the empty string.
        /// </summary>
        public string ProcessOcspResponse(OcspResp response, X509Certificate certToVerify, X509Certificate issuerCert)
        {
            string result = "";
            switch (response.Status)
            {
                case OcspRespGenerator.MalformedRequest:
                    return "0";
                case OcspRespGenerator.InternalError:
                    return "0";
                case OcspRespGenerator.TryLater:
                    return "0";
                case OcspRespGenerator.SigRequired:
                    return "0";
                case OcspRespGenerator.Unauthorized:
                    return "0";
                case OcspRespGenerator.Successful: // Successful = 0

                    // If the response body is not a basic OCSP response, this cast throws and the
                    // exception reaches the caller.
                    BasicOcspResp basicOcspResponse = (BasicOcspResp)response.GetResponseObject();
                    // The issuer's key is tried first, for the case where the CA signs its own
                    // responses. Only if that fails are the certificates embedded in the response
                    // tried as delegated responders.
                    bool verified = basicOcspResponse.Verify(issuerCert.GetPublicKey());
                    if (verified)
                    {
                        result = "Validacion Satisfactoria";
                    }
                    else
                    {
                        //Puede que la respuesta OCSP sea firmada por otro certificado
                        X509Certificate[] certs = basicOcspResponse.GetCerts();
                        if (certs != null)
                        {
                            foreach (X509Certificate cert in certs)
                            {
                                // The loop stops at the first embedded certificate that passes
                                // every responder check and also verifies the response signature.
                                if (IsAuthorizedResponder(basicOcspResponse, cert, issuerCert))
                                {
                                    verified = true;
                                    break;
                                }
                            }
                        }
                        if (verified)
                        {
                            result = "Validacion Satisfactoria";
                        }
                        else
                        {
                            return "0";
                        }
                    }

                    // On the success path, result already holds "Validacion Satisfactoria" from
                    // the signature check. A good status keeps it, and an empty Responses array
                    // leaves it unchanged.
                    SingleResp[] responses = basicOcspResponse.Responses;

                    // Each single response must match the expected ID. One entry for a different
                    // certificate makes the whole result "0", even after earlier entries matched.
                    foreach (SingleResp singleResponse in responses)
                    {
                        CertificateID id = singleResponse.GetCertID();
                        CertificateID expectedId = new CertificateID("1.3.14.3.2.26", issuerCert, certToVerify.SerialNumber);

                        if (expectedId.Equals(id))
                        {
                            DateTime thisUpdate = singleResponse.ThisUpdate;
                            DateTime currentTime = System.DateTime.UtcNow;
                            // Math.Abs rejects a thisUpdate that is too far in the future as well
                            // as one too far in the past. For example, thisUpdate 10 seconds ago
                            // gives 100,000,000 ticks and passes. One minute ago gives 600,000,000
                            // ticks and returns "0".
                            long ticks = Math.Abs(thisUpdate.Ticks - currentTime.Ticks);
                            if (ticks > TimeLimit)
                            {
                                //Respuesta vencida: no se acepta aunque el estado sea good
                                return "0";
                            }

                            // BouncyCastle represents a good status as a null CertStatus, so null
                            // is the good case.
                            if (singleResponse.GetCertStatus() == null)
                            {
                                result = "Validacion Satisfactoria";
                            }
                            else
                            {
                                //Verificacion del estado de revocación del Certificado
                                //Revocated
                                if (singleResponse.GetCertStatus() is RevokedStatus)
                                {
                                    // Later matching entries can overwrite result, so with several
                                    // matching entries the last one decides.
                                    result = "1";
                                }
                                else if (singleResponse.GetCertStatus() is UnknownStatus)
                                {
                                    // An unknown status does not return immediately: later entries
                                    // are still checked, and any of them can still return "0".
                                    result = "0";
                                }
                            }

                        }
                        else
                        {
                            return "0";
                        }
                    }
                    break; //break for Successful=0

            }
            return result;
        }

        /// <summary>
        /// This overload follows the same steps and return codes as the one above, except that the
        /// expected ID comes from the given serial number instead of a certificate.
        /// </summary>
        public string ProcessOcspResponse(OcspResp response, BigInteger serialNumber, X509Certificate issuerCert)
        {
            string result = "";
            switch (response.Status)
            {
                case OcspRespGenerator.MalformedRequest:
                    return "0";
                case OcspRespGenerator.InternalError:
                    return "0";
                case OcspRespGenerator.TryLater:
                    return "0";
                case OcspRespGenerator.SigRequired:
                    return "0";
                case OcspRespGenerator.Unauthorized:
                    return "0";
                case OcspRespGenerator.Successful: // Successful = 0

                    BasicOcspResp basicOcspResponse = (BasicOcspResp)response.GetResponseObject();
                    // As above, the issuer's own key is tried before any embedded delegated
                    // responder certificate.
                    bool verified = basicOcspResponse.Verify(issuerCert.GetPublicKey());
                    if (verified)
                    {
                        result = "Validacion Satisfactoria";
                    }
                    else
                    {
                        //Puede que la respuesta OCSP sea firmada por otro certificado
                        X509Certificate[] certs = basicOcspResponse.GetCerts();
                        if (certs != null)
                        {
                            foreach (X509Certificate cert in certs)
                            {
                                if (IsAuthorizedResponder(basicOcspResponse, cert, issuerCert))
                                {
                                    verified = true;
                                    break;
                                }
                            }
                        }
                        if (verified)
                        {
                            result = "Validacion Satisfactoria";
                        }
                        else
                        {
                            return "0";
                        }
                    }

                    SingleResp[] responses = basicOcspResponse.Responses;

                    foreach (SingleResp singleResponse in responses)
                    {
                        CertificateID id = singleResponse.GetCertID();
                        

                        // The ID is rebuilt with the same algorithm identifier used by the
                        // serial-number overload of GenerateOcspRequest, so a response to that
                        // request can compare equal.
                        CertificateID expectedId = new CertificateID("1.3.14.3.2.26", issuerCert, serialNumber);

                        if (expectedId.Equals(id))
                        {
                            DateTime thisUpdate = singleResponse.ThisUpdate;
                            DateTime currentTime = System.DateTime.UtcNow;
                            long ticks = Math.Abs(thisUpdate.Ticks - currentTime.Ticks);
                            // The 30-second window is applied in both directions, exactly as in
                            // the certificate-based overload.
                            if (ticks > TimeLimit)
                            {
                                //Respuesta vencida: no se acepta aunque el estado sea good
                                return "0";
                            }

                            if (singleResponse.GetCertStatus() == null)
                            {
                                result = "Validacion Satisfactoria";
                            }
                            else
                            {
                                //Verificacion del estado de revocación del Certificado
                                //Revocated
                                if (singleResponse.GetCertStatus() is RevokedStatus)
                                {
                                    // A revoked entry sets "1", but a later entry can still
                                    // overwrite it or return "0".
                                    result = "1";
                                }
                                else if (singleResponse.GetCertStatus() is UnknownStatus)
                                {
                                    result = "0";
                                }
                            }

                        }
                        else
                        {
                            return "0";
                        }
                    }
                    break; //break for Successful=0

            }
            return result;
        }

        /// <summary>
        /// A delegated responder certificate is accepted only when, in this order, its issuer DN
        /// equals the CA's subject DN, it carries the OCSP-signing key usage, it is currently
        /// valid, it is signed by the CA, and it verifies the response signature.
        /// </summary>
        private static bool IsAuthorizedResponder(BasicOcspResp basicOcspResponse, X509Certificate cert, X509Certificate issuerCert)
        {
            if (!cert.IssuerDN.Equivalent(issuerCert.SubjectDN))
            {
                return false;
            }
            IList extendedKeyUsage = cert.GetExtendedKeyUsage();
            // A certificate with no extended key usage extension gives null and is rejected, the
            // same as one whose list lacks the OCSP-signing OID.
            if (extendedKeyUsage == null || !extendedKeyUsage.Contains(EXTENDED_OCSP_SIGNING))
            {
                return false;
            }
            // Validity, signature and verification errors all return false instead of throwing, so
            // the caller simply moves on to the next embedded certificate.
            try
            {
                cert.CheckValidity();
                cert.Verify(issuerCert.GetPublicKey());
                return basicOcspResponse.Verify(cert.GetPublicKey());
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void WriteBytesToFile(byte[] byteArray, string path)
        {
            // FileMode.Create overwrites an existing file, and the finally block closes the stream
            // even if the write fails.
            FileStream stream = new FileStream(path, FileMode.Create, FileAccess.Write);
            try
            {
                stream.Write(byteArray, 0, byteArray.Length);
                stream.Flush();
            }
            finally
            {
                stream.Close();
            }
        }

        public byte[] ReadBytesFromFile(string path)
        {
            FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read);
            try
            {
                // The buffer is sized from the file length up front. The loop keeps calling Read
                // because a single call may return fewer bytes than requested, and it stops when
                // Read returns 0.
                int length = (int)stream.Length;
                byte[] buffer = new byte[length];
                int count;
                int sum = 0;
                while ((count = stream.Read(buffer, sum, length - sum)) > 0)
                {
                    sum += count;
                }
                return buffer;
            }
            finally
            {
                stream.Close();
            }
        }

        /// <summary>
        /// Verify the validity and signature of each certificate
        /// </summary>
        /// <param name="certToVerify"></param>
        /// <param name="issuerCert"></param>
        public void VerifyCertificates(X509Certificate certToVerify, X509Certificate issuerCert)
        {
            try
            {
                // Both certificates are checked for their validity period before the signature, so
                // a date problem is reported ahead of a signature problem.
                certToVerify.CheckValidity();
                issuerCert.CheckValidity();
                certToVerify.Verify(issuerCert.GetPublicKey());
            }
            catch (CertificateExpiredException e)
            {
                throw new OcspException(ERROR_CERT_EXPIRED, e);
            }
            catch (CertificateNotYetValidException e)
            {
                throw new OcspException(ERROR_CERT_NOT_YET_VALID, e);
            }
            catch (CertificateException e)
            {
                throw new OcspException(ERROR_READ_CERT, e);
            }
            catch (SignatureException e)
            {
                throw new OcspException(ERROR_INVALID_CERT_SIGNATURE, e);
            }
        }
    }
}
