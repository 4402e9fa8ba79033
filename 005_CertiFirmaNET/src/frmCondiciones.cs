/*
 * Shows the usage conditions read-only, loaded from Condiciones.txt in the application's startup
 * folder, or a message naming that expected path when the file is absent; Aceptar closes with
 * DialogResult.OK.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace CertiFirmaNET
{
    /// <summary>
    /// Muestra las condiciones de uso del programa, leídas del archivo Condiciones.txt que se
    /// instala junto al programa.
    /// </summary>
    public class frmCondiciones : Form
    {
        private TextBox txtCondiciones;
        private Button btnAceptar;

        public frmCondiciones()
        {
            InitializeComponent();
            string archivo = Path.Combine(Application.StartupPath, "Condiciones.txt");
            txtCondiciones.Text = File.Exists(archivo)
                ? File.ReadAllText(archivo)
                : "No se encontró el archivo de condiciones de uso: " + archivo;
            // Leaves the caret at the start with nothing selected.
            txtCondiciones.Select(0, 0);
        }

        private void InitializeComponent()
        {
            this.txtCondiciones = new TextBox();
            this.btnAceptar = new Button();
            this.SuspendLayout();
            // 
            // txtCondiciones
            // 
            this.txtCondiciones.BackColor = Color.White;
            this.txtCondiciones.Font = new Font("Microsoft Sans Serif", 9F);
            this.txtCondiciones.Location = new Point(12, 12);
            this.txtCondiciones.Multiline = true;
            this.txtCondiciones.Name = "txtCondiciones";
            this.txtCondiciones.ReadOnly = true;
            this.txtCondiciones.ScrollBars = ScrollBars.Vertical;
            this.txtCondiciones.Size = new Size(560, 380);
            // 
            // btnAceptar
            // 
            this.btnAceptar.DialogResult = DialogResult.OK;
            this.btnAceptar.Location = new Point(472, 402);
            this.btnAceptar.Name = "btnAceptar";
            this.btnAceptar.Size = new Size(100, 28);
            this.btnAceptar.Text = "Aceptar";
            // 
            // frmCondiciones
            // 
            this.AcceptButton = this.btnAceptar;
            this.ClientSize = new Size(584, 442);
            this.Controls.Add(this.txtCondiciones);
            this.Controls.Add(this.btnAceptar);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmCondiciones";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Condiciones de uso";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
