/*
 * Lets the user pick a license file and keeps exactly one copy of it in the user's
 * application-data folder. The constructor reports any license already there. Examinar only fills
 * the path box. Cargar does the copying and removes every other file, so the folder holds just the
 * chosen license.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace CertiFirmaNET
{
    /// <summary>
    /// Carga de la licencia: el usuario elige el archivo de licencia y se guarda una copia en la
    /// carpeta CertiFirmaNET de los datos de aplicación del usuario.
    /// </summary>
    public class CargueLicencia : Form
    {
        private Label lblArchivo;
        private TextBox txtArchivo;
        private Button btnExaminar;
        private Label lblEstado;
        private Button btnCargar;
        private Button btnCerrar;

        /// <summary>
        /// Carpeta donde queda la copia de la licencia cargada.
        /// </summary>
        public static string CarpetaLicencia
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "CertiFirmaNET"); }
        }

        public CargueLicencia()
        {
            InitializeComponent();
            // If the folder holds several files, the label ends up naming the last one that
            // GetFiles returns.
            if (Directory.Exists(CarpetaLicencia))
                foreach (string archivo in Directory.GetFiles(CarpetaLicencia))
                    lblEstado.Text = "Licencia cargada: " + Path.GetFileName(archivo);
        }

        private void btnExaminar_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialogo = new OpenFileDialog();
            dialogo.Title = "Seleccione el archivo de licencia";
            dialogo.Filter = "Todos los archivos (*.*)|*.*";
            if (dialogo.ShowDialog(this) == DialogResult.OK)
                txtArchivo.Text = dialogo.FileName;
        }

        /// <summary>
        /// Copia el archivo elegido a la carpeta de la licencia y quita de ella la que hubiera; elegir la
        /// licencia ya cargada la conserva.
        /// </summary>
        private void btnCargar_Click(object sender, EventArgs e)
        {
            // An empty or stale path fails here, before the folder is touched.
            if (!File.Exists(txtArchivo.Text))
            {
                MessageBox.Show("Seleccione un archivo de licencia existente.", "Licencias", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            string copia = Path.Combine(CarpetaLicencia, Path.GetFileName(txtArchivo.Text));
            // CreateDirectory does nothing when the folder already exists, and File.Copy would
            // throw if it were missing.
            Directory.CreateDirectory(CarpetaLicencia);
            // Choosing the copy already in the folder (for example
            // %APPDATA%\CertiFirmaNET\lic.dat) skips the copy, since copying a file onto itself
            // throws.
            if (Path.GetFullPath(txtArchivo.Text) != copia)
                File.Copy(txtArchivo.Text, copia, true);
            // Deleting runs only after a successful copy, so a failed copy throws first and the
            // previous license stays.
            foreach (string archivo in Directory.GetFiles(CarpetaLicencia))
                if (archivo != copia)
                    File.Delete(archivo);
            lblEstado.Text = "Licencia cargada: " + Path.GetFileName(txtArchivo.Text);
        }

        private void InitializeComponent()
        {
            this.lblArchivo = new Label();
            this.txtArchivo = new TextBox();
            this.btnExaminar = new Button();
            this.lblEstado = new Label();
            this.btnCargar = new Button();
            this.btnCerrar = new Button();
            this.SuspendLayout();
            // 
            // lblArchivo
            // 
            this.lblArchivo.Location = new Point(12, 12);
            this.lblArchivo.Name = "lblArchivo";
            this.lblArchivo.Size = new Size(440, 20);
            this.lblArchivo.Text = "Archivo de licencia:";
            // 
            // txtArchivo
            // 
            this.txtArchivo.Location = new Point(12, 36);
            this.txtArchivo.Name = "txtArchivo";
            this.txtArchivo.Size = new Size(340, 20);
            // 
            // btnExaminar
            // 
            this.btnExaminar.Location = new Point(358, 34);
            this.btnExaminar.Name = "btnExaminar";
            this.btnExaminar.Size = new Size(94, 24);
            this.btnExaminar.Text = "Examinar...";
            this.btnExaminar.Click += new EventHandler(this.btnExaminar_Click);
            // 
            // lblEstado
            // 
            this.lblEstado.Location = new Point(12, 70);
            this.lblEstado.Name = "lblEstado";
            this.lblEstado.Size = new Size(440, 20);
            this.lblEstado.Text = "No hay una licencia cargada.";
            // 
            // btnCargar
            // 
            this.btnCargar.Location = new Point(252, 100);
            this.btnCargar.Name = "btnCargar";
            this.btnCargar.Size = new Size(94, 28);
            this.btnCargar.Text = "Cargar";
            this.btnCargar.Click += new EventHandler(this.btnCargar_Click);
            // 
            // btnCerrar
            // 
            this.btnCerrar.DialogResult = DialogResult.Cancel;
            this.btnCerrar.Location = new Point(358, 100);
            this.btnCerrar.Name = "btnCerrar";
            this.btnCerrar.Size = new Size(94, 28);
            this.btnCerrar.Text = "Cerrar";
            // 
            // CargueLicencia
            // 
            this.CancelButton = this.btnCerrar;
            this.ClientSize = new Size(464, 140);
            this.Controls.Add(this.lblArchivo);
            this.Controls.Add(this.txtArchivo);
            this.Controls.Add(this.btnExaminar);
            this.Controls.Add(this.lblEstado);
            this.Controls.Add(this.btnCargar);
            this.Controls.Add(this.btnCerrar);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CargueLicencia";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Licencias";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
