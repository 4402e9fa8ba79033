/*
 * Builds the certificate picker by reading CurrentUser\My once, in the constructor. Each usable
 * certificate becomes a PanelCertificate row, stacked in a scrolling panel. The certificates
 * dictionary links each row to its certificate. When PanelCertificate calls back
 * clickLabelCertificate, the dialog looks up the clicked row, stores its certificate in
 * SelectedCertificate and closes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using co.com.lorvoro.listCertificate;

namespace CertiFirmaNET
{
    /// <summary>
    /// Diálogo que lista, una fila PanelCertificate por certificado, los certificados del almacén
    /// personal del usuario que tienen llave privada. Un clic en una fila selecciona ese
    /// certificado y cierra el diálogo con DialogResult.OK.
    /// </summary>
    public class DlgCertitoken : Form
    {
        private Label lblTitulo;
        private Panel pnlCertificados;
        private Button btnCancelar;

        /// <summary>
        /// The key is the row control and the value is its certificate; the lookup in
        /// clickLabelCertificate depends on every added row being registered here.
        /// </summary>
        private Dictionary<PanelCertificate, X509Certificate2> certificados = new Dictionary<PanelCertificate, X509Certificate2>();

        /// <summary>
        /// Certificado que el usuario seleccionó; null mientras no haya seleccionado ninguno.
        /// </summary>
        public X509Certificate2 SelectedCertificate { get; private set; }

        public DlgCertitoken()
        {
            InitializeComponent();
            cargarCertificados();
        }

        /// <summary>
        /// Agrega una fila por cada certificado con llave privada del almacén CurrentUser\My.
        /// Un certificado que PanelCertificate no puede mostrar (sin CN, emisor o serial) se omite.
        /// </summary>
        private void cargarCertificados()
        {
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);
            // y adds up row heights, so rows stack with no gaps: rows 60 pixels tall sit at 0, 60,
            // 120 and so on.
            int y = 0;
            foreach (X509Certificate2 cert in store.Certificates)
            {
                if (!cert.HasPrivateKey) continue;
                // Util.StringToDictionary splits on ',' and ';' and overwrites repeated keys, so a
                // subject with two OU values keeps only the last one.
                Dictionary<string, string> subject = Util.StringToDictionary(cert.Subject);
                PanelCertificate panel;
                try
                {
                    panel = new PanelCertificate(cert.GetNameInfo(X509NameType.SimpleName, false), cert.SerialNumber,
                        new Validity(cert.NotBefore, cert.NotAfter), cert.Issuer,
                        valor(subject, "SERIALNUMBER"), valor(subject, "OU"), valor(subject, "O"));
                }
                catch (Exception)
                {
                    continue;
                }
                panel.Location = new Point(0, y);
                // Rows are narrowed by the scroll bar width, leaving room for the vertical scroll
                // bar that AutoScroll shows once the rows overflow 400 pixels.
                panel.Width = pnlCertificados.ClientSize.Width - SystemInformation.VerticalScrollBarWidth;
                y += panel.Height;
                certificados.Add(panel, cert);
                pnlCertificados.Controls.Add(panel);
            }
            store.Close();
            // Only rows that were actually built count, so a store whose certificates all failed
            // also shows this message.
            if (certificados.Count == 0)
                lblTitulo.Text = "No se encontraron certificados con llave privada en su almacén personal.";
        }

        private static string valor(Dictionary<string, string> nombre, string clave)
        {
            string v;
            // A missing attribute becomes an empty string, so PanelCertificate never receives null
            // for these fields.
            return nombre.TryGetValue(clave, out v) ? v : "";
        }

        /// <summary>
        /// Llamado por PanelCertificate cuando se hace clic en una fila: selecciona su certificado.
        /// </summary>
        public void clickLabelCertificate(PanelCertificate panelCertificate)
        {
            // Setting DialogResult on a modal form closes it. A panel not registered by
            // cargarCertificados throws KeyNotFoundException here.
            SelectedCertificate = certificados[panelCertificate];
            this.DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            this.lblTitulo = new Label();
            this.pnlCertificados = new Panel();
            this.btnCancelar = new Button();
            this.SuspendLayout();
            // 
            // lblTitulo
            // 
            this.lblTitulo.Font = new Font("Microsoft Sans Serif", 10F);
            this.lblTitulo.Location = new Point(12, 9);
            this.lblTitulo.Name = "lblTitulo";
            this.lblTitulo.Size = new Size(460, 40);
            this.lblTitulo.Text = "Seleccione el certificado con el que desea firmar:";
            // 
            // pnlCertificados
            // 
            this.pnlCertificados.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.pnlCertificados.AutoScroll = true;
            this.pnlCertificados.BackColor = Color.White;
            this.pnlCertificados.BorderStyle = BorderStyle.FixedSingle;
            this.pnlCertificados.Location = new Point(12, 52);
            this.pnlCertificados.Name = "pnlCertificados";
            this.pnlCertificados.Size = new Size(460, 400);
            // 
            // btnCancelar
            // 
            this.btnCancelar.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnCancelar.DialogResult = DialogResult.Cancel;
            this.btnCancelar.Location = new Point(372, 462);
            this.btnCancelar.Name = "btnCancelar";
            this.btnCancelar.Size = new Size(100, 28);
            this.btnCancelar.Text = "Cancelar";
            // 
            // DlgCertitoken
            // 
            this.CancelButton = this.btnCancelar;
            this.ClientSize = new Size(484, 502);
            this.Controls.Add(this.lblTitulo);
            this.Controls.Add(this.pnlCertificados);
            this.Controls.Add(this.btnCancelar);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DlgCertitoken";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Certificados";
            this.ResumeLayout(false);
        }
    }
}
