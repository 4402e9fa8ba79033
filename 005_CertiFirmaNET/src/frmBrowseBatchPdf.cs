/*
 * Signs PDF documents in a batch by overriding both signing entry points of frmFirmaLote: a
 * PKCS#12 file with its password, or a certificate from the Windows store. Both turn their input
 * into a BouncyCastle private key plus a certificate array, then call one shared private loop that
 * writes each signed copy with iTextSharp. The loop records each document's outcome and error on
 * its FileToSign instead of throwing, so a failing document does not stop the rest.
 */
extern alias bc2;

using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;

using bc2::Org.BouncyCastle.Crypto;
using bc2::Org.BouncyCastle.Pkcs;
using bc2::Org.BouncyCastle.Security;
using iTextSharp.text.pdf;

namespace CertiFirmaNET
{
    /// <summary>
    /// Firmar PDF: escribe una firma PDF en una copia firmada de cada documento (&lt;nombre&gt;_firmado.pdf);
    /// si el documento ya está firmado la nueva firma se agrega conservando las anteriores (cofirma)
    /// </summary>
    public class frmBrowseBatchPdf : frmFirmaLote
    {
        public frmBrowseBatchPdf()
        {
            this.Text = "...:: Firmar PDF ::...";
            this.gBArchivos.Text = "Documentos PDF a firmar:";
            this.oFDArchivos.Filter = "Documentos PDF (*.pdf)|*.pdf";
        }

        protected override void Firmar(List<FileToSign> archivos, string rutaCertificado, string clave)
        {
            Pkcs12Store almacen = new Pkcs12StoreBuilder().Build();
            using (FileStream p12 = File.OpenRead(rutaCertificado))
                almacen.Load(p12, clave.ToCharArray());
            string alias = null;
            // If several aliases hold a key entry, the last one enumerated wins; the chain and the
            // key below are both read from that same alias.
            foreach (string a in almacen.Aliases)
                if (almacen.IsKeyEntry(a))
                    alias = a;
            X509CertificateEntry[] cadena = almacen.GetCertificateChain(alias);
            bc2::Org.BouncyCastle.X509.X509Certificate[] certificados = new bc2::Org.BouncyCastle.X509.X509Certificate[cadena.Length];
            for (int i = 0; i < cadena.Length; i++)
                certificados[i] = cadena[i].Certificate;
            Firmar(archivos, almacen.GetKey(alias).Key, certificados);
        }

        /// <summary>
        /// Firma con un certificado del almacén personal (DlgCertitoken), con su llave tomada con DotNetUtilities
        /// </summary>
        protected override void Firmar(List<FileToSign> archivos, X509Certificate2 firmante)
        {
            // Only the signer certificate is passed, with no chain, so the shared loop gets a
            // one-element array.
            Firmar(archivos, DotNetUtilities.GetKeyPair(firmante.PrivateKey).Private,
                new bc2::Org.BouncyCastle.X509.X509Certificate[] { DotNetUtilities.FromX509Certificate(firmante) });
        }

        private static void Firmar(List<FileToSign> archivos, AsymmetricKeyParameter llave, bc2::Org.BouncyCastle.X509.X509Certificate[] certificados)
        {
            foreach (FileToSign archivo in archivos)
            {
                try
                {
                    // Index 0 is the signer's own certificate, first in the chain; its subject CN
                    // becomes the signer name.
                    archivo.Signer = PdfPkcs7.GetSubjectFields(certificados[0]).GetField("CN");
                    // For C:\docs\acta.pdf this gives C:\docs\acta_firmado.pdf; File.Create below
                    // overwrites any existing file with that name.
                    archivo.FileNameSigned = Path.Combine(Path.GetDirectoryName(archivo.FileName),
                        Path.GetFileNameWithoutExtension(archivo.FileName) + "_firmado.pdf");
                    PdfReader lector = new PdfReader(archivo.FileName);
                    // Existing signatures are counted before stamping; zero gives FIRMADO, one or
                    // more gives COFIRMADO.
                    bool cofirma = lector.AcroFields.GetSignatureNames().Count > 0;
                    using (FileStream salida = File.Create(archivo.FileNameSigned))
                    {
                        //-- En modo de adición las firmas anteriores siguen siendo válidas
                        PdfStamper stamper = PdfStamper.CreateSignature(lector, salida, '\0', null, true);
                        PdfSignatureAppearance apariencia = stamper.SignatureAppearance;
                        apariencia.SetCrypto(llave, certificados, null, PdfSignatureAppearance.WincerSigned);
                        apariencia.Reason = "Documento firmado digitalmente";
                        // Closing the stamper writes the signature into salida, so it must run
                        // before the using block disposes the stream.
                        stamper.Close();
                    }
                    lector.Close();
                    archivo.Result = cofirma ? FileToSign.OPERATION_RESULT.COFIRMADO : FileToSign.OPERATION_RESULT.FIRMADO;
                }
                catch (Exception ex)
                {
                    // The exception is recorded on this document and the loop goes on with the
                    // next one.
                    archivo.Result = FileToSign.OPERATION_RESULT.ERROR;
                    archivo.Error = ex.Message;
                }
            }
        }
    }
}
