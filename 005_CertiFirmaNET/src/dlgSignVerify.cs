/*
 * Builds the verification dialog's table: each constructor fills a private item collection, one
 * row per file, whose second column is a file path. On load, every path is checked again, and a
 * new row with its id, path, "Exito" or "Falla" and the signers' names is added to the visible
 * list. The state in frmBrowseBatch.estado picks which of two verification paths is used for PDF
 * and non-PDF files. Double-clicking a row opens that file with the shell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using CertiFirmaNET.Properties;

using Org.BouncyCastle.Utilities;
using Org.BouncyCastle.Utilities.Collections;
using Org.BouncyCastle.Utilities.Encoders;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Asn1.X509;

using System.Runtime.Remoting.Metadata;
using iTextSharp.text.pdf;
using iTextSharpCert.text.pdf.security;

using Com.Lorvoro.Collections;
using co.com.lorvoro.toVerifyObject.core;
using co.com.lorvoro.lorvoroUtils.core;
using System.Collections;
using Org.BouncyCastle.Asn1.Cmp;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Asn1.Ocsp;

namespace CertiFirmaNET
{
    /// <summary>
    /// Diálogo que verifica las firmas de los archivos y muestra por cada uno
    /// el resultado de la verificación y sus firmantes
    /// </summary>
    public partial class dlgSignVerify : Form

    {
        public dlgSignVerify()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reuses items the caller already built; Load reads their second subitem as the path and,
        /// when no signer is found, their fourth as a fallback.
        /// </summary>
        public dlgSignVerify(ListView.ListViewItemCollection list)
            : this()
        {
            this.list = list;
        }

        /// <summary>
        /// Stores the parent form after the list has been built by the one-argument constructor.
        /// </summary>
        public dlgSignVerify(List<FileToSign> filesSigned, Form mdiParent)
            : this(filesSigned)
        {
            this.mdiParent = mdiParent;
        }

        /// <summary>
        /// Needs a non-null list, since the loop reads each entry's Result, FileNameSigned and
        /// Signer.
        /// </summary>
        public dlgSignVerify(List<FileToSign> filesSigned)
            : this()
        {
            this.filesSigned = filesSigned;
            //-- Lista aparte: Load muestra en lVSignedFiles una fila verificada por archivo
            list = new ListView.ListViewItemCollection(new ListView());


            int i = 1;
            ListViewItem lvI;
            foreach (FileToSign fileToSign in filesSigned)
            {
                // Only signed or co-signed files get a row, and ids count only those rows: results
                // FIRMADO, another result, COFIRMADO give ids 1 and 2.
                if (fileToSign.Result.Equals(FileToSign.OPERATION_RESULT.FIRMADO) ||
                    fileToSign.Result.Equals(FileToSign.OPERATION_RESULT.COFIRMADO))
                {
                    lvI = new ListViewItem(i.ToString());
                    lvI.SubItems.Add(fileToSign.FileNameSigned);
                    lvI.SubItems.Add(fileToSign.GetOperationResult());
                    lvI.SubItems.Add(fileToSign.Signer);
                    list.Add(lvI);
                    i++;
                }
            }
        }

        /// <summary>
        /// Rows are built in the order of the source collection, with fresh ids, so the visible
        /// list can differ from the source when a file is skipped.
        /// </summary>
        private void dlgSignVerify_Load(object sender, EventArgs e)
        {

            int count = 0;
            
            
            foreach (ListViewItem lvI in list)
            {
                // Both values are reset for each file, so a failure leaves "Falla" for that file
                // only and the name fallback further down can still apply.
                string verificationSt = "";
                string signers = "";
                try
                {
                    Util.changestate(lvI.SubItems[1].Text, false);
                    // The branch depends only on frmBrowseBatch.estado; the file extension then
                    // picks PDF or non-PDF handling inside each branch.
                    if (frmBrowseBatch.estado.Equals(State.NET))
                    {
                        // The extension check is an exact, case-sensitive match, so ".PDF" goes
                        // down the non-PDF path.
                        if ( System.IO.Path.GetExtension(lvI.SubItems[1].Text) == ".pdf" )
                        {
                            CMSAttachedVerifier verifier = new CMSAttachedVerifier(lvI.SubItems[1].Text);

                            #region Verify PDF

                            //-- Inicio método aleternativo para verificación de PDF
                            PdfReader reader = new PdfReader(lvI.SubItems[1].Text);
                            AcroFields afields = reader.AcroFields;
                            IList<String> names = afields.GetSignatureNames();

                            // This return leaves Load altogether, so files after this one get no
                            // row.
                            if (names.Count == 0)
                            {
                                MessageBox.Show("No se encontraron firmas dentro del documento.", "Operación Exitosa");
                                return;
                            }

                            X509Certificate2Collection certificateCollection = new X509Certificate2Collection();

                            // Dates are stored by the same index as the certificates added to
                            // certificateCollection, so verifyColl receives two matching
                            // sequences.
                            DateTime[] signOnCol = new DateTime[names.Count];
                            int signIndex = 0;
                            foreach (string nameLoop in names)
                            {
                                Object objName = (String) nameLoop;
                                PdfDictionary v = afields.GetSignatureDictionary((String)objName);
                                PdfString contents = (PdfString) v.Get(PdfName.Contents);
                                byte[] bytecontent = contents.GetBytes();
                                // The raw Contents bytes of the signature dictionary are loaded as
                                // an X509Certificate2 and collected for verifyColl.
                                X509Certificate2 x509Certificate = new X509Certificate2(bytecontent);
                                certificateCollection.Add(x509Certificate);

                                PdfPkcs7 manager = afields.VerifySignature((String) objName);
                                signOnCol[signIndex++] = manager.SignDate;

                                // Signer names are appended with no separator between them.
                                signers += manager.SignName;
                            }

                            try
                            {
                                // Any exception from verifyColl counts as a failed verification;
                                // the outer catch handles failures in the steps before it.
                                verifier.verifyColl(certificateCollection, signOnCol);
                                verificationSt = Exito;
                            }
                            catch 
                            {
                                verificationSt = Falla;
                            }
                            
                            reader.Close();



                            #endregion

                        }
                        else
                        {
                            #region Verify XADES
                            // Here the file's content, loaded by FileUtils.loadFile, is passed
                            // instead of its path as in the PDF branch.
                            CMSAttachedVerifier verifier = new CMSAttachedVerifier(FileUtils.loadFile(lvI.SubItems[1].Text));

                            ArrayList lDN = verifier.getSignersSubjects();

                            foreach (Object o in lDN)
                            {
                                // Each subject is parsed as an X.500 distinguished name so that
                                // only its CN value is added to the signer text.
                                Com.Lorvoro.Collections.Properties p = new Com.Lorvoro.Collections.Properties(new X500DistinguishedName(o.ToString()));
                                signers += p["CN"];
                            }

                            // Passes false plus the two resource values; the boolean result alone
                            // decides "Exito" or "Falla".
                            if (verifier.verify(false, Resources.Intermedia, Resources.Lorvoro1))
                                verificationSt = Exito;
                            else
                                verificationSt = Falla;

                            #endregion
                        }


                    }
                    else
                    {
                        #region Verify Non Java .Net

                        if (System.IO.Path.GetExtension(lvI.SubItems[1].Text) == ".pdf")
                        {

                            PdfReader reader = new PdfReader(lvI.SubItems[1].Text);
                            AcroFields afields = reader.AcroFields;
                            IList<String> names = afields.GetSignatureNames();

                            if (names.Count == 0)
                            {
                                MessageBox.Show("No se encontraron firmas dentro del documento.", "Operación Exitosa");
                                return;
                            }

                            // One failed signature makes the whole file "Falla"; a file is "Exito"
                            // only if every named signature passes.
                            bool allSignaturesValid = true;
                            foreach (string nameLoop in names)
                            {
                                Object objName = (String) nameLoop;
                                PdfDictionary v = afields.GetSignatureDictionary((String)objName);
                                PdfString contents = (PdfString) v.Get(PdfName.Contents);
                                PdfPkcs7 manager = afields.VerifySignature((String) objName);

                                signers += manager.SignName;

                                // A signature passes only when its signing certificate is valid at
                                // the current time and the PKCS#7 check succeeds.
                                if (!(manager.SigningCertificate.IsValid(DateTime.Now) && manager.Verify()))
                                {
                                    allSignaturesValid = false;
                                }
                            }

                            verificationSt = allSignaturesValid ? Exito : Falla;
                            reader.Close();
                        }
                        else
                        {
                            //-- Se crea el verificador de la firma cargando el archivo xml
                            CMSAttachedVerifier verifier = new CMSAttachedVerifier(lvI.SubItems[1].Text);

                            // Unlike the NET branch, the verification result is set before the
                            // subject names are read.
                            if (verifier.Verify(Resources.Intermedia, Resources.Lorvoro1))
                                verificationSt = Exito;
                            else
                                verificationSt = Falla;

                            ArrayList ldn = verifier.GetSubjects();

                            foreach (Object o in ldn)
                            {
                                // Names are joined with " , " and end with a space, so subjects A,
                                // B and C give "A , B , C ".
                                String s = (ldn.IndexOf(o) < (ldn.Count-1)) ? " , " : " ";
                                Com.Lorvoro.Collections.Properties p = new Com.Lorvoro.Collections.Properties(new X500DistinguishedName(o.ToString()));
                                signers += p["CN"] + s;
                            }
                        }

                        #endregion
                    }

                }
                catch
                {
                    // Any exception while reading or verifying a file marks it "Falla" and still
                    // adds its row.
                    verificationSt = Falla;
                }

                ListViewItem row = new ListViewItem();
                // A new ListViewItem already holds one subitem, so the id can be written at index
                // 0 before the path, status and signers are added.
                row.SubItems[0].Text = (++count).ToString();
                row.SubItems.Add(lvI.SubItems[1].Text);
                row.SubItems.Add(verificationSt);
                // If verification produced no names, the fourth column of the source item is used
                // instead.
                if ("".Equals(signers))
                {
                    try
                    {
                        // The subitem indexer throws when the source item has fewer than four
                        // columns; the empty catch leaves signers blank.
                        signers = lvI.SubItems[3].Text;
                    }
                    catch
                    {
                    }
                }
                
                row.SubItems.Add(signers);
                lVSignedFiles.Items.Add(row);
            }
            
            
        }

        private void lVSignedFiles_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void lVSignedFiles_DoubleClick(object sender, EventArgs e)
        {
            // With MultiSelect off, at most one row can be selected, so the first selected item is
            // the one double-clicked.
            if (lVSignedFiles.SelectedIndices.Count < 1)
                return;

            ListViewItem lvI = lVSignedFiles.SelectedItems[0];

            try
            {
                if (filesSigned != null && filesSigned.Count > 0)
                {
                    //-- Las filas son solo los archivos firmados: el archivo se busca por su ruta, no por el índice
                    FileToSign fileToSign = filesSigned.Find(f => f.FileNameSigned == lvI.SubItems[1].Text);
                    String selectedItem = lvI.SubItems[1].Text;
                    if (System.IO.Path.GetExtension(fileToSign.FileNameSigned).Equals(".pdf"))
                    {
                        // Process.Start opens the path with the program the shell associates with
                        // the file type.
                        System.Diagnostics.Process.Start(selectedItem ?? "");
                    }
                    else
                    {
                        
                    }
                }
                else
                {
                    // Without a FileToSign list, as with the collection constructor, any path is
                    // opened whatever its extension.
                    String selectedItem = lvI.SubItems[1].Text;
                    System.Diagnostics.Process.Start(selectedItem ?? "");
                }
            }
            catch
            {
                // Any failure to find or open the file ends in this single message.
                MessageBox.Show("Error abriendo la ruta del archivo");
            }
        }

        /// <summary>
        /// These two strings are the only values shown in the Verificación column.
        /// </summary>
        private const String Exito = "Exito";
        private const String Falla = "Falla";
        /// <summary>
        /// Source rows read by Load; set either by the caller or by the FileToSign constructor.
        /// </summary>
        private ListView.ListViewItemCollection list;

        private List<FileToSign> filesSigned;
        private Form mdiParent;
    }
}
