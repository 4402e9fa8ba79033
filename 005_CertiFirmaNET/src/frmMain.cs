/*
 * Welcome screen: two fixed labels on a white borderless form, stretched on load to fill whatever
 * control hosts it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CertiFirmaNET
{
    /// <summary>
    /// Pantalla de bienvenida que el contenedor muestra como hija MDI cuando el programa se
    /// inicia sin archivo.
    /// </summary>
    public class frmMain : Form
    {
        private Label lblTitulo;
        private Label lblBienvenida;

        public frmMain()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Ocupa todo el espacio del contenedor sin maximizarse, para no mostrar botones de ventana.
        /// </summary>
        private void frmMain_Load(object sender, EventArgs e)
        {
            // Without a host the designer size of 884 by 480 stays; with one the form covers the
            // host's whole client area.
            if (this.Parent != null)
                this.Bounds = this.Parent.ClientRectangle;
        }

        private void InitializeComponent()
        {
            this.lblTitulo = new Label();
            this.lblBienvenida = new Label();
            this.SuspendLayout();
            // 
            // lblTitulo
            // 
            this.lblTitulo.Font = new Font("Microsoft Sans Serif", 18F, FontStyle.Bold);
            this.lblTitulo.ForeColor = Color.FromArgb(0, 70, 140);
            this.lblTitulo.Location = new Point(40, 30);
            this.lblTitulo.Name = "lblTitulo";
            this.lblTitulo.Size = new Size(780, 40);
            this.lblTitulo.Text = "Bienvenido a CertiFirma";
            // 
            // lblBienvenida
            // 
            this.lblBienvenida.Font = new Font("Microsoft Sans Serif", 11F);
            this.lblBienvenida.Location = new Point(40, 90);
            this.lblBienvenida.Name = "lblBienvenida";
            this.lblBienvenida.Size = new Size(780, 300);
            this.lblBienvenida.Text = "CertiFirma le permite firmar digitalmente sus documentos y verificar las firmas de los archivos que recibe.\n\n"
                + "Elija una opción en la cinta de botones o en el menú principal:\n\n"
                + "   •  Firmar documentos con el certificado de su archivo PKCS#12.\n"
                + "   •  Verificar las firmas de archivos firmados.\n"
                + "   •  Firmar y estampar, o verificar una estampa de tiempo (edición Pro).\n"
                + "   •  Firmar documentos PDF (edición Pro).\n"
                + "   •  Consultar los manuales, cargar su licencia o abrir el almacén de certificados.\n\n"
                + "También puede abrir un archivo con el programa para firmarlo o verificarlo directamente.";
            // 
            // frmMain
            // 
            this.BackColor = Color.White;
            this.ClientSize = new Size(884, 480);
            this.ControlBox = false;
            this.Controls.Add(this.lblTitulo);
            this.Controls.Add(this.lblBienvenida);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "frmMain";
            this.Text = "Bienvenido";
            this.Load += new EventHandler(this.frmMain_Load);
            this.ResumeLayout(false);
        }
    }
}
