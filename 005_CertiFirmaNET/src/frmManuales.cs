/*
 * Lists the file names found in a Manuales folder beside the executable and opens the chosen one
 * through the shell. The list is filled once in the constructor, so files added later appear only
 * in a new instance.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace CertiFirmaNET
{
    /// <summary>
    /// Lista los documentos de la carpeta Manuales, junto al programa, y abre el elegido con el
    /// programa que el sistema tenga asociado.
    /// </summary>
    public class frmManuales : Form
    {
        private Label lblManuales;
        private ListBox lstManuales;
        private Button btnAbrir;
        private Button btnCerrar;

        /// <summary>
        /// Built from StartupPath, so the folder is found next to the executable whatever the
        /// working directory is.
        /// </summary>
        private string carpetaManuales = Path.Combine(Application.StartupPath, "Manuales");

        public frmManuales()
        {
            InitializeComponent();
            if (Directory.Exists(carpetaManuales))
                foreach (string archivo in Directory.GetFiles(carpetaManuales))
                    lstManuales.Items.Add(Path.GetFileName(archivo));
            // Preselecting the first entry lets Enter, the AcceptButton, open it at once; an empty
            // list shows the searched path in the label instead.
            if (lstManuales.Items.Count > 0)
                lstManuales.SelectedIndex = 0;
            else
                lblManuales.Text = "No se encontraron manuales en " + carpetaManuales;
        }

        private void btnAbrir_Click(object sender, EventArgs e)
        {
            if (lstManuales.SelectedItem == null)
            {
                MessageBox.Show("Seleccione el manual que desea abrir.", "Manuales");
                return;
            }
            ProcessStartInfo psi = new ProcessStartInfo(Path.Combine(carpetaManuales, lstManuales.SelectedItem.ToString()));
            // Shell execution opens a document with its associated program; a file with no
            // association makes Process.Start throw, which is reported below.
            psi.UseShellExecute = true;
            try
            {
                Process.Start(psi);
            }
            catch (Exception ex)
            {
                MessageBox.Show("No fue posible abrir el manual: " + ex.Message, "Manuales", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void InitializeComponent()
        {
            this.lblManuales = new Label();
            this.lstManuales = new ListBox();
            this.btnAbrir = new Button();
            this.btnCerrar = new Button();
            this.SuspendLayout();
            // 
            // lblManuales
            // 
            this.lblManuales.Location = new Point(12, 9);
            this.lblManuales.Name = "lblManuales";
            this.lblManuales.Size = new Size(400, 30);
            this.lblManuales.Text = "Seleccione el manual que desea consultar:";
            // 
            // lstManuales
            // 
            this.lstManuales.Font = new Font("Microsoft Sans Serif", 10F);
            this.lstManuales.Location = new Point(12, 42);
            this.lstManuales.Name = "lstManuales";
            this.lstManuales.Size = new Size(400, 180);
            this.lstManuales.DoubleClick += new EventHandler(this.btnAbrir_Click);
            // 
            // btnAbrir
            // 
            this.btnAbrir.Location = new Point(206, 232);
            this.btnAbrir.Name = "btnAbrir";
            this.btnAbrir.Size = new Size(100, 28);
            this.btnAbrir.Text = "Abrir";
            this.btnAbrir.Click += new EventHandler(this.btnAbrir_Click);
            // 
            // btnCerrar
            // 
            this.btnCerrar.DialogResult = DialogResult.Cancel;
            this.btnCerrar.Location = new Point(312, 232);
            this.btnCerrar.Name = "btnCerrar";
            this.btnCerrar.Size = new Size(100, 28);
            this.btnCerrar.Text = "Cerrar";
            // 
            // frmManuales
            // 
            this.AcceptButton = this.btnAbrir;
            this.CancelButton = this.btnCerrar;
            this.ClientSize = new Size(424, 272);
            this.Controls.Add(this.lblManuales);
            this.Controls.Add(this.lstManuales);
            this.Controls.Add(this.btnAbrir);
            this.Controls.Add(this.btnCerrar);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmManuales";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Manuales";
            this.ResumeLayout(false);
        }
    }
}
