/*
 * Drives the signing program's screens through reflection to sign and verify plain files, PDFs and
 * timestamps, then checks the rows and messages those screens show. The one-time setup trusts the
 * demo root and intermediate certificates in the current user's stores, takes a snapshot of mono's
 * key-pair files and makes a fresh temporary folder. The teardown removes only what the run added:
 * certificates that Anotar recorded, key files missing from the snapshot, and the folder. Each
 * test opens a screen through Abrir, which fills in the PKCS#12 path and password for signing
 * screens. It then runs a button handler inside Dialogos, which closes every modal dialog the
 * handler opens and returns what the dialogs showed. The tests share dir, p12 and ca, but each one
 * writes its own input files under distinct names.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using NUnit.Framework;

namespace CertiFirmaNET.Tests
{
    /// <summary>Firmar, verificar, firmar PDF, firmar y estampar, verificar estampa: abiertos desde ContainerPDF.</summary>
    public class FirmaTests
    {
        /// <summary>
        /// The flags are combined with DeclaredOnly in Campo and Invocar, so each level of the
        /// class hierarchy is searched on its own. Walking BaseType this way reaches private
        /// members that a base class declares, which a plain search from the derived type would not
        /// return.
        /// </summary>
        private const BindingFlags Todo = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
        /// <summary>
        /// All three are set in ConfiarEnLaCaDeDemostracion. ca is the "ca" folder beside the test
        /// assembly, p12 is the signer's PKCS#12 file inside it, and dir is the scratch folder
        /// where every test writes its inputs and outputs.
        /// </summary>
        private string dir, p12, ca;
        /// <summary>
        /// Key-pair files that already existed before any test ran; Limpiar deletes only files that
        /// are not in this snapshot.
        /// </summary>
        private string[] llaves;
        /// <summary>
        /// Pairs of (store, certificate) that were absent when Anotar checked them; Limpiar removes
        /// exactly these and nothing else.
        /// </summary>
        private readonly List<Tuple<StoreName, X509Certificate2>> agregados = new List<Tuple<StoreName, X509Certificate2>>();

        /// <summary>Anota los certificados que no están en el almacén del usuario, para quitarlos al final.</summary>
        private void Anotar(StoreName nombre, params X509Certificate2[] certificados)
        {
            X509Store store = new X509Store(nombre, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);
            // Anotar has to run before the certificate is added. If it ran afterwards, Contains
            // would find the certificate and it would never be removed in teardown.
            agregados.AddRange(certificados.Where(c => !store.Certificates.Contains(c)).Select(c => Tuple.Create(nombre, c)));
            store.Close();
        }

        /// <summary>Llaves privadas que guarda mono (certmgr las pone ahí).</summary>
        private static string[] Llaves()
        {
            string carpeta = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".mono", "keypairs");
            // When the folder is missing the result is an empty array, so the snapshot and the
            // later Except in Limpiar still work.
            return Directory.Exists(carpeta) ? Directory.GetFiles(carpeta) : new string[0];
        }

        [OneTimeSetUp]
        public void ConfiarEnLaCaDeDemostracion()
        {
            // Como el instalador: la raíz en Root y la intermedia en CA del usuario, para que cer.Verify() arme la cadena.
            ca = Path.Combine(TestContext.CurrentContext.TestDirectory, "ca");
            // The snapshot is taken before any store change, so every key file that later imports
            // create shows up as new in Limpiar.
            llaves = Llaves();
            // raiz.cer goes into Root and intermedia.cer into CertificateAuthority, both for the
            // current user.
            foreach (var par in new[] { Tuple.Create(StoreName.Root, "raiz.cer"), Tuple.Create(StoreName.CertificateAuthority, "intermedia.cer") })
            {
                X509Certificate2 certificado = new X509Certificate2(Path.Combine(ca, par.Item2));
                Anotar(par.Item1, certificado);
                X509Store store = new X509Store(par.Item1, StoreLocation.CurrentUser);
                store.Open(OpenFlags.ReadWrite);
                store.Add(certificado);
                store.Close();
            }
            p12 = Path.Combine(ca, "firmante.p12");
            // A random folder name keeps outputs such as doc.txt.p7m from meeting files left by an
            // earlier run.
            dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
        }

        [OneTimeTearDown]
        public void Limpiar()
        {
            foreach (var agregado in agregados)
            {
                X509Store store = new X509Store(agregado.Item1, StoreLocation.CurrentUser);
                store.Open(OpenFlags.ReadWrite);
                store.Remove(agregado.Item2);
                store.Close();
            }
            // Except compares full paths, so only key files created during the run are deleted,
            // such as the one the certmgr import in FirmarConCertificadoDelAlmacen leaves.
            foreach (string llave in Llaves().Except(llaves))
                File.Delete(llave);
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Campo reads a field by name, starting at the object's runtime type and moving up through
        /// BaseType. The first type that declares the field wins, so a field in a subclass hides
        /// one with the same name higher up. It throws MissingFieldException when no type declares
        /// the field, and the cast fails if the field's value is not a T.
        /// </summary>
        private static T Campo<T>(object o, string nombre)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(nombre, Todo | BindingFlags.DeclaredOnly);
                if (f != null)
                    return (T)f.GetValue(o);
            }
            throw new MissingFieldException(nombre);
        }

        /// <summary>
        /// Invocar calls the first method with this name, searching from the runtime type upwards,
        /// so a protected handler such as OnLoad on Form can be reached.
        /// </summary>
        private static void Invocar(object o, string metodo, params object[] args)
        {
            Type t = o.GetType();
            while (t.GetMethod(metodo, Todo | BindingFlags.DeclaredOnly) == null)
                t = t.BaseType;
            MethodInfo m = t.GetMethod(metodo, Todo | BindingFlags.DeclaredOnly);
            // When the caller passes arguments, or the method takes none, those arguments are used
            // unchanged. Otherwise the method is treated as an event handler and gets (o,
            // EventArgs.Empty), with the object itself as sender. For example, Invocar(firmar,
            // "bFirmar_Click") becomes bFirmar_Click(firmar, EventArgs.Empty).
            m.Invoke(o, args.Length > 0 || m.GetParameters().Length == 0 ? args : new object[] { o, EventArgs.Empty });
        }

        /// <summary>
        /// Corre la acción cerrando los diálogos modales que abra; devuelve las filas de dlgSignVerify y los mensajes.
        /// DlgCertitoken lo atiende <paramref name="certitoken"/>.
        /// </summary>
        private static List<string> Dialogos(Action accion, Action<DlgCertitoken> certitoken = null)
        {
            List<string> vistos = new List<string>();
            // A Windows Forms timer fires on the UI thread. Its ticks still arrive while accion is
            // blocked inside a modal dialog's message loop, so they can inspect and close that
            // dialog from within the same call.
            Timer timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                // The modal forms are copied with ToList before the loop, because closing a form
                // changes Application.OpenForms while the loop is running.
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                {
                    if (f is DlgCertitoken)
                    {
                        // The certificate picker is neither recorded nor closed here; the
                        // certitoken callback must deal with it, for example by clicking a row.
                        certitoken((DlgCertitoken)f);
                        continue;
                    }
                    // Each entry in filesSigned becomes "signed file|result|signer". When a dialog
                    // has both filesSigned and list rows, the filesSigned entries are recorded
                    // first.
                    if (f is dlgSignVerify && Campo<List<FileToSign>>(f, "filesSigned") != null)
                        vistos.AddRange(Campo<List<FileToSign>>(f, "filesSigned").Select(a => a.FileNameSigned + "|" + a.GetOperationResult() + "|" + a.Signer));
                    if (f is dlgSignVerify)
                        foreach (ListViewItem i in Campo<ListView>(f, "lVSignedFiles").Items)
                            vistos.Add(string.Join("|", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Skip(1).Select(x => x.Text)));
                    else
                        vistos.Add("Mensaje: " + Campo<string>(f, "msgbox_text"));
                    // Closing the form ends ShowDialog, so the handler inside accion carries on or
                    // returns.
                    f.Close();
                }
            };
            timer.Start();
            try { accion(); }
            finally { timer.Stop(); }
            return vistos;
        }

        /// <summary>Abre la pantalla como lo hace la ventana (método privado de ContainerPDF) y le pone el firmante.</summary>
        private T Abrir<T>(ContainerPDF ventana, string archivo, string metodo, string clave = "1234") where T : Form
        {
            // The file reaches the screen through ventana.nombreArchivo, which is set before the
            // private opener is invoked.
            ventana.nombreArchivo = archivo;
            Invocar(ventana, metodo);
            // Single throws unless the window holds exactly one MDI child of type T.
            T pantalla = ventana.MdiChildren.OfType<T>().Single();
            Invocar(pantalla, "OnLoad", EventArgs.Empty);
            // Only frmFirmaLote screens get the PKCS#12 path and the password; verification
            // screens are returned without them.
            if (pantalla is frmFirmaLote)
            {
                Campo<TextBox>(pantalla, "txtCertificado").Text = p12;
                Campo<TextBox>(pantalla, "txtClave").Text = clave;
            }
            return pantalla;
        }

        private string Archivo(string nombre, string texto)
        {
            string ruta = Path.Combine(dir, nombre);
            File.WriteAllText(ruta, texto);
            return ruta;
        }

        [Test]
        public void FirmarDocumentosYCofirmar()
        {
            string doc = Archivo("doc.txt", "Hola mundo");
            ContainerPDF ventana = new ContainerPDF();
            // The first signature goes through the command-line path (ProcessParameters with
            // "-firmar"); the later steps open the screen the way the menu does.
            ventana.ProcessParameters(ventana, new[] { doc, "-firmar" });
            frmBrowseBatch firmar = ventana.MdiChildren.OfType<frmBrowseBatch>().Single();
            Assert.AreEqual(doc, firmar.RutaArchivo);
            Campo<TextBox>(firmar, "txtCertificado").Text = p12;
            Campo<TextBox>(firmar, "txtClave").Text = "1234";
            List<string> filas = Dialogos(() => Invocar(firmar, "bFirmar_Click"));
            // One Firmado row records the signing and one Exito row records the verification that
            // follows it, both for doc.txt.p7m.
            CollectionAssert.AreEqual(new[] { doc + ".p7m|Firmado|Firmante Demo", doc + ".p7m|Exito|Firmante Demo" }, filas);

            // La firma ya es una firma: se le agrega un firmante (cofirma)
            ventana = new ContainerPDF();
            filas = Dialogos(() => Invocar(Abrir<frmBrowseBatch>(ventana, doc + ".p7m", "firmar"), "bFirmar_Click"));
            Assert.AreEqual(doc + ".p7m.p7m|Cofirmado|Firmante Demo", filas[0]);
            SignedCms cms = new SignedCms();
            cms.Decode(File.ReadAllBytes(doc + ".p7m.p7m"));
            // Two SignerInfos show that the second signer was added to the existing message rather
            // than replacing it. CheckSignature(true) checks only the signatures and skips chain
            // validation.
            Assert.AreEqual(2, cms.SignerInfos.Count);
            cms.CheckSignature(true);
            StringAssert.Contains("Exito|Firmante Demo", filas[1]);

            // Contraseña equivocada: se avisa y no se firma nada
            string otro = Archivo("otro.txt", "x");
            // With the wrong password "4321", exactly one message must appear and no .p7m file may
            // be created.
            filas = Dialogos(() => Invocar(Abrir<frmBrowseBatch>(ventana, otro, "firmar", "4321"), "bFirmar_Click"));
            Assert.AreEqual(1, filas.Count);
            StringAssert.StartsWith("Mensaje: No fue posible abrir el certificado del firmante", filas[0]);
            Assert.IsFalse(File.Exists(otro + ".p7m"));
        }

        [Test]
        public void VerificarFirmasExitoYFalla()
        {
            ContainerPDF ventana = new ContainerPDF();
            string doc = Archivo("verificar.txt", "Contenido firmado");
            Dialogos(() => Invocar(Abrir<frmBrowseBatch>(ventana, doc, "firmar"), "bFirmar_Click"));
            // Un archivo grande se firma y se verifica por flujo (SignedLargeCMS), que comprueba la firma: alterado, Falla
            string grande = Path.Combine(dir, "grande.bin");
            using (FileStream f = File.Create(grande))
                f.SetLength(Util.TamanoMaximoEnMemoria + 1);
            Dialogos(() => Invocar(Abrir<frmBrowseBatch>(ventana, grande, "firmar"), "bFirmar_Click"));
            using (FileStream f = File.Open(grande + ".p7m", FileMode.Open))
            {
                // Writes the byte 1 at the middle of the signed large file, which corrupts the
                // content or the signature without changing the file's length.
                f.Position = f.Length / 2;
                f.Write(new byte[] { 1 }, 0, 1);
            }
            // A plain text file under a .p7m name, so it cannot be read as a signature at all.
            File.Copy(doc, Path.Combine(dir, "nofirma.p7m"));
            byte[] alterada = File.ReadAllBytes(doc + ".p7m");
            // Because the content is embedded in the signature, the ASCII search finds the start
            // of the signed text. XOR 1 then turns its first character 'C' (0x43) into 'B' (0x42).
            alterada[Encoding.ASCII.GetString(alterada).IndexOf("Contenido firmado")] ^= 1;
            File.WriteAllBytes(Path.Combine(dir, "alterado.p7m"), alterada);

            // The verification screen starts with doc.p7m from the command line; the other three
            // files are appended in order, and the expected rows follow that same order.
            ventana.ProcessParameters(ventana, new[] { doc + ".p7m", "-verificar" });
            chkSign verificar = ventana.MdiChildren.OfType<chkSign>().Single();
            Invocar(verificar, "chkSign_Load");
            Invocar(verificar, "AgregarArchivo", grande + ".p7m");
            Invocar(verificar, "AgregarArchivo", Path.Combine(dir, "nofirma.p7m"));
            Invocar(verificar, "AgregarArchivo", Path.Combine(dir, "alterado.p7m"));
            List<string> filas = Dialogos(() => Invocar(verificar, "bVerificar_Click"));
            // The intact file passes with its signer. The two unreadable files fail with an empty
            // signer. The altered file fails but still reports its signer.
            CollectionAssert.AreEqual(new[] { doc + ".p7m|Exito|Firmante Demo", grande + ".p7m|Falla|", Path.Combine(dir, "nofirma.p7m") + "|Falla|", Path.Combine(dir, "alterado.p7m") + "|Falla|Firmante Demo" }, filas);
        }

        private string Pdf(string nombre)
        {
            string pdf = Path.Combine(dir, nombre);
            // Builds a one-page PDF containing a single paragraph with iTextSharp, to serve as the
            // input for PDF signing.
            using (FileStream f = File.Create(pdf))
            {
                iTextSharp.text.Document documento = new iTextSharp.text.Document();
                iTextSharp.text.pdf.PdfWriter.GetInstance(documento, f);
                documento.Open();
                documento.Add(new iTextSharp.text.Paragraph("Documento de prueba"));
                documento.Close();
            }
            return pdf;
        }

        [Test]
        public void FirmarPdfYVerificar()
        {
            // doc.pdf -firmarPdf: el archivo llega a la lista de la pantalla
            ContainerPDF ventana = new ContainerPDF();
            frmBrowseBatchPdf firmar = Abrir<frmBrowseBatchPdf>(ventana, Pdf("doc.pdf"), "rbtnFirmarPdf_Click");
            // Signing a PDF writes name_firmado.pdf beside the original.
            string firmado = Path.Combine(dir, "doc_firmado.pdf");
            List<string> filas = Dialogos(() => Invocar(firmar, "bFirmar_Click"));
            CollectionAssert.AreEqual(new[] { firmado + "|Firmado|Firmante Demo", firmado + "|Exito|Firmante Demo" }, filas);

            // Una segunda firma se agrega sin invalidar la primera
            Invocar(firmar, "AgregarArchivo", firmado);
            filas = Dialogos(() => Invocar(firmar, "bFirmar_Click"));
            CollectionAssert.Contains(filas, Path.Combine(dir, "doc_firmado_firmado.pdf") + "|Cofirmado|Firmante Demo");
            // For a PDF with two signatures, the signer cell holds both signer names joined with
            // no separator.
            CollectionAssert.Contains(filas, Path.Combine(dir, "doc_firmado_firmado.pdf") + "|Exito|Firmante DemoFirmante Demo");

            // Alterado después de firmar: Falla
            byte[] bytes = File.ReadAllBytes(firmado);
            // i is where "/Producer" starts, so bytes[i + 1] is its 'P'. Writing 'X' there turns
            // the text into "/Xroducer", changing bytes that the signature covers.
            int i = IndexOf(bytes, "/Producer");
            bytes[i + 1] = (byte)'X';
            File.WriteAllBytes(Path.Combine(dir, "alterado.pdf"), bytes);
            filas = Dialogos(() => Invocar(Abrir<chkSign>(ventana, Path.Combine(dir, "alterado.pdf"), "verificar"), "bVerificar_Click"));
            StringAssert.Contains("alterado.pdf|Falla", filas.Single());
        }

        [Test]
        public void FirmarConCertificadoDelAlmacen()
        {
            // El almacén de mono guarda la llave privada si el PKCS#12 se agrega con su certmgr (README)
            X509Certificate2 firmante = new X509Certificate2(p12, "1234");
            // All three certificates are recorded before the import, because the import can add
            // the signer together with its chain to My.
            Anotar(StoreName.My, firmante, new X509Certificate2(Path.Combine(ca, "raiz.cer")), new X509Certificate2(Path.Combine(ca, "intermedia.cer")));
            // Runs mono's certmgr to add the PKCS#12, including its private key, to My, and waits
            // until it exits.
            Process.Start(new ProcessStartInfo("certmgr", "-add -c -p 1234 My \"" + p12 + "\"") { UseShellExecute = false, RedirectStandardOutput = true }).WaitForExit();
            Color[] colores = new Color[2];
            // Handles the certificate picker. It finds the signer's row by serial, records the row
            // colour on mouse enter and again on mouse leave, then clicks the first label to
            // choose that certificate.
            Action<DlgCertitoken> elegir = dialogo =>
            {
                PanelCertificate fila = Campo<Panel>(dialogo, "pnlCertificados").Controls.OfType<PanelCertificate>().Single(p => p.serial == firmante.SerialNumber);
                Label etiqueta = fila.Controls.OfType<Label>().First();
                Invocar(etiqueta, "OnMouseEnter", EventArgs.Empty);
                colores[0] = fila.BackColor;
                Invocar(etiqueta, "OnMouseLeave", EventArgs.Empty);
                colores[1] = fila.BackColor;
                Invocar(etiqueta, "OnClick", EventArgs.Empty);
            };

            // Un archivo en memoria y uno grande por flujo; la contraseña vacía no abre el PKCS#12
            string doc = Archivo("almacen.txt", "Firmado con el almacén"), grande = Path.Combine(dir, "almacen.bin");
            using (FileStream f = File.Create(grande))
                f.SetLength(Util.TamanoMaximoEnMemoria + 1);
            ContainerPDF ventana = new ContainerPDF();
            frmBrowseBatch firmar = Abrir<frmBrowseBatch>(ventana, doc, "firmar", "");
            Invocar(firmar, "AgregarArchivo", grande);
            // The store button signs with the certificate chosen in the picker instead of the
            // PKCS#12 file; elegir answers the picker.
            List<string> filas = Dialogos(() => Invocar(firmar, "bAlmacen_Click"), elegir);
            CollectionAssert.AreEqual(new[] { doc + ".p7m|Firmado|Firmante Demo", grande + ".p7m|Firmado|Firmante Demo",
                doc + ".p7m|Exito|Firmante Demo", grande + ".p7m|Exito|Firmante Demo " }, filas);
            // Hovering must give the colour #CBE8F6, and leaving must bring the row back to white.
            CollectionAssert.AreEqual(new[] { ColorTranslator.FromHtml("#CBE8F6").ToArgb(), Color.White.ToArgb() }, colores.Select(c => c.ToArgb()));

            string firmado = Path.Combine(dir, "almacen_firmado.pdf");
            filas = Dialogos(() => Invocar(Abrir<frmBrowseBatchPdf>(ventana, Pdf("almacen.pdf"), "rbtnFirmarPdf_Click", ""), "bAlmacen_Click"), elegir);
            CollectionAssert.AreEqual(new[] { firmado + "|Firmado|Firmante Demo", firmado + "|Exito|Firmante Demo" }, filas);
        }

        private static int IndexOf(byte[] bytes, string texto)
        {
            // Each byte becomes the char with the same code, so an ordinal search finds ASCII text
            // inside binary data.
            string s = new string(bytes.Select(b => (char)b).ToArray());
            return s.IndexOf(texto, StringComparison.Ordinal);
        }

        [Test]
        public void FirmarYEstamparLuegoVerificarEstampa()
        {
            string doc = Archivo("estampar.txt", "Documento a estampar");
            ContainerPDF ventana = new ContainerPDF();
            // Sign-and-stamp must report "Firmado y estampado" for doc.p7m and write the timestamp
            // response next to it as doc.p7m.tsr.
            List<string> filas = Dialogos(() => Invocar(Abrir<frmBrowseBatchEstampa>(ventana, doc, "firmaryestampar"), "bFirmar_Click"));
            Assert.AreEqual(doc + ".p7m|Firmado y estampado|Firmante Demo", filas[0], string.Join("\n", filas));
            Assert.IsTrue(File.Exists(doc + ".p7m.tsr"));

            chkSignEstampa verificar = Abrir<chkSignEstampa>(ventana, doc + ".p7m", "verificarEstampa");
            Invocar(verificar, "bVerificar_Click");
            // The stamp is checked against the .p7m it was issued for, so the result must begin
            // with "Estampa válida".
            StringAssert.StartsWith("Estampa válida", Campo<TextBox>(verificar, "txtResultado").Text);

            // La estampa no corresponde a otro archivo
            Campo<TextBox>(verificar, "txtArchivo").Text = doc;
            Invocar(verificar, "bVerificar_Click");
            StringAssert.StartsWith("Estampa no válida\r\nT001", Campo<TextBox>(verificar, "txtResultado").Text);
        }
    }
}
