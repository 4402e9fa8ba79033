using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;

using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509.Store;

namespace CertiFirmaNET
{
    /// <summary>
    /// Pantalla común de firma por lotes: lista de archivos (agregados con el diálogo o recibidos),
    /// certificado del firmante en un archivo PKCS#12 con su contraseña y el botón que firma
    /// cada archivo y muestra los resultados en dlgSignVerify; o el botón Almacén, que firma con el
    /// certificado del almacén personal que se elige en DlgCertitoken
    /// </summary>
    public partial class frmFirmaLote : Form
    {
        public frmFirmaLote()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Ruta del archivo recibido por la línea de comandos o de otra instancia de la aplicación
        /// </summary>
        public string RutaArchivo { get; set; }

        /// <summary>
        /// Operación que se realiza sobre cada archivo
        /// </summary>
        protected FileToSign.OPERATION operacion = FileToSign.OPERATION.FIRMAR;

        /// <summary>
        /// Indica si la pantalla se cierra después de mostrar los resultados
        /// </summary>
        protected bool cerrarAlTerminar;

        /// <summary>
        /// Agrega un archivo a la lista si no está ya en ella
        /// </summary>
        protected void AgregarArchivo(string ruta)
        {
            if (!String.IsNullOrEmpty(ruta) && !lstArchivos.Items.Contains(ruta))
                lstArchivos.Items.Add(ruta);
        }

        private void frmFirmaLote_Load(object sender, EventArgs e)
        {
            AgregarArchivo(RutaArchivo);
        }

        private void bAgregar_Click(object sender, EventArgs e)
        {
            if (oFDArchivos.ShowDialog() == DialogResult.OK)
                foreach (string ruta in oFDArchivos.FileNames)
                    AgregarArchivo(ruta);
        }

        private void bQuitar_Click(object sender, EventArgs e)
        {
            while (lstArchivos.SelectedItems.Count > 0)
                lstArchivos.Items.Remove(lstArchivos.SelectedItems[0]);
        }

        private void bExaminar_Click(object sender, EventArgs e)
        {
            if (oFDCertificado.ShowDialog() == DialogResult.OK)
                txtCertificado.Text = oFDCertificado.FileName;
        }

        /// <summary>
        /// Indica si hay archivos en la lista; si no, se lo pide al usuario
        /// </summary>
        private bool HayArchivos()
        {
            if (lstArchivos.Items.Count == 0)
                MessageBox.Show("Agregue los archivos que desea firmar.", "Firma de documentos");
            return lstArchivos.Items.Count > 0;
        }

        private void bFirmar_Click(object sender, EventArgs e)
        {
            if (!HayArchivos())
                return;
            if (!File.Exists(txtCertificado.Text))
            {
                MessageBox.Show("Seleccione el archivo PKCS#12 con el certificado del firmante.", "Firma de documentos");
                return;
            }
            FirmarArchivos(archivos => Firmar(archivos, txtCertificado.Text, txtClave.Text));
        }

        /// <summary>
        /// Abre DlgCertitoken: el certificado del almacén personal en cuya fila se hace clic firma los archivos
        /// </summary>
        private void bAlmacen_Click(object sender, EventArgs e)
        {
            if (!HayArchivos())
                return;
            using (DlgCertitoken dialogo = new DlgCertitoken())
                if (dialogo.ShowDialog() == DialogResult.OK)
                    FirmarArchivos(archivos => Firmar(archivos, dialogo.SelectedCertificate));
        }

        /// <summary>
        /// Firma los archivos de la lista con la acción dada y muestra los resultados en dlgSignVerify
        /// </summary>
        private void FirmarArchivos(Action<List<FileToSign>> firmar)
        {
            List<FileToSign> archivos = new List<FileToSign>();
            foreach (string ruta in lstArchivos.Items)
            {
                FileToSign archivo = new FileToSign(ruta);
                archivo.Operation = operacion;
                archivos.Add(archivo);
            }

            Cursor = Cursors.WaitCursor;
            try
            {
                firmar(archivos);
            }
            catch (Exception ex)
            {
                MessageBox.Show("No fue posible abrir el certificado del firmante, verifique la contraseña.\n\n" + ex.Message, "Firma de documentos");
                return;
            }
            finally
            {
                Cursor = Cursors.Default;
            }

            //-- Los archivos que no se firmaron no aparecen en el resultado: se informan aquí
            StringBuilder errores = new StringBuilder();
            foreach (FileToSign archivo in archivos)
                if (archivo.Error != null)
                    errores.AppendLine(archivo.FileName + ": " + archivo.GetOperationResult());
            if (errores.Length > 0)
                MessageBox.Show(errores.ToString(), "Firma de documentos");

            new dlgSignVerify(archivos, this.MdiParent).ShowDialog();
            if (cerrarAlTerminar)
                Close();
        }

        /// <summary>
        /// Firma cada archivo con una firma CMS adjunta en &lt;archivo&gt;.p7m; si el archivo ya es una firma
        /// se le agrega un firmante (cofirma). Los archivos que SignedCms maneja en memoria se firman con .NET,
        /// los demasiado grandes por flujo con BouncyCastle. Lanza excepción si el certificado no se puede abrir.
        /// </summary>
        protected virtual void Firmar(List<FileToSign> archivos, string rutaCertificado, string clave)
        {
            X509Certificate2 firmante = new X509Certificate2(rutaCertificado, clave, X509KeyStorageFlags.Exportable);
            Pkcs12Store almacen = null;
            Firmar(archivos, firmante, archivo =>
            {
                if (almacen == null)
                    using (FileStream p12 = File.OpenRead(rutaCertificado))
                        almacen = new Pkcs12Store(p12, clave.ToCharArray());
                return FirmarPorFlujo(archivo, almacen);
            });
        }

        /// <summary>
        /// Firma como la anterior con un certificado del almacén personal (DlgCertitoken); por flujo con su llave
        /// tomada con DotNetUtilities
        /// </summary>
        protected virtual void Firmar(List<FileToSign> archivos, X509Certificate2 firmante)
        {
            Firmar(archivos, firmante, archivo => FirmarPorFlujo(archivo, DotNetUtilities.GetKeyPair(firmante.PrivateKey).Private,
                DotNetUtilities.FromX509Certificate(firmante)));
        }

        private static void Firmar(List<FileToSign> archivos, X509Certificate2 firmante, Func<FileToSign, bool> firmarPorFlujo)
        {
            foreach (FileToSign archivo in archivos)
            {
                try
                {
                    archivo.Signer = firmante.GetNameInfo(X509NameType.SimpleName, false);
                    archivo.FileNameSigned = archivo.FileName + ".p7m";
                    Util.changestate(archivo.FileName, true);
                    bool cofirma;
                    if (frmBrowseBatch.estado.Equals(State.NET))
                        cofirma = FirmarEnMemoria(archivo, firmante);
                    else
                        cofirma = firmarPorFlujo(archivo);
                    archivo.Result = cofirma ? FileToSign.OPERATION_RESULT.COFIRMADO : FileToSign.OPERATION_RESULT.FIRMADO;
                    if (archivo.Operation == FileToSign.OPERATION.ESTAMPAR)
                        frmBrowseBatchEstampa.Estampar(archivo);
                }
                catch (Exception ex)
                {
                    archivo.Result = FileToSign.OPERATION_RESULT.ERROR;
                    archivo.Error = ex.Message;
                }
            }
        }

        private static bool FirmarEnMemoria(FileToSign archivo, X509Certificate2 firmante)
        {
            byte[] datos = File.ReadAllBytes(archivo.FileName);
            SignedCms cms = new SignedCms();
            bool cofirma = true;
            try
            {
                cms.Decode(datos);
            }
            catch (Exception)
            {
                //-- No es una firma: se firma el archivo tal cual
                cofirma = false;
                cms = new SignedCms(new ContentInfo(datos), false);
            }
            CmsSigner signer = new CmsSigner(firmante);
            signer.IncludeOption = X509IncludeOption.EndCertOnly;
            signer.DigestAlgorithm = new Oid("2.16.840.1.101.3.4.2.1");
            cms.ComputeSignature(signer);
            File.WriteAllBytes(archivo.FileNameSigned, cms.Encode());
            return cofirma;
        }

        private static bool FirmarPorFlujo(FileToSign archivo, Pkcs12Store almacen)
        {
            string alias = null;
            foreach (string a in almacen.Aliases)
                if (almacen.IsKeyEntry(a))
                    alias = a;
            return FirmarPorFlujo(archivo, almacen.GetKey(alias).Key, almacen.GetCertificate(alias).Certificate);
        }

        private static bool FirmarPorFlujo(FileToSign archivo, AsymmetricKeyParameter llave, Org.BouncyCastle.X509.X509Certificate certificado)
        {
            CmsSignedDataStreamGenerator generador = new CmsSignedDataStreamGenerator();
            generador.AddSigner(llave, certificado, CmsSignedGenerator.DigestSha256);
            generador.AddCertificates(X509StoreFactory.Create("Certificate/Collection",
                new X509CollectionStoreParameters(new Org.BouncyCastle.X509.X509Certificate[] { certificado })));

            //-- Si el archivo ya es una firma se conservan sus firmantes y certificados y se firma su contenido
            bool cofirma = false;
            try
            {
                using (FileStream entrada = File.OpenRead(archivo.FileName))
                {
                    CmsSignedDataParser firma = new CmsSignedDataParser(entrada);
                    firma.GetSignedContent().Drain();
                    SignerInformationStore firmantes = firma.GetSignerInfos();
                    generador.AddCertificates(firma.GetCertificates("Collection"));
                    generador.AddSigners(firmantes);
                    cofirma = true;
                }
            }
            catch (Exception)
            {
            }

            using (FileStream entrada = File.OpenRead(archivo.FileName))
            using (FileStream salida = File.Create(archivo.FileNameSigned))
            using (Stream firmado = generador.Open(salida, true))
                (cofirma ? new CmsSignedDataParser(entrada).GetSignedContent().ContentStream : entrada).CopyTo(firmado);
            return cofirma;
        }
    }
}
