using System;
using System.Windows.Forms;

namespace CertiFirmaNET
{
    /// <summary>
    /// Verificar firmas: los archivos firmados elegidos o recibidos se verifican en dlgSignVerify
    /// </summary>
    public partial class chkSign : Form
    {
        public chkSign()
        {
            InitializeComponent();
        }

        public chkSign(FileToSign fileToSign)
            : this()
        {
            this.fileToSign = fileToSign;
        }

        /// <summary>
        /// Ruta del archivo recibido por la línea de comandos o de otra instancia de la aplicación
        /// </summary>
        public string RutaArchivo { get; set; }

        /// <summary>
        /// Agrega un archivo a la lista (columna 1: ruta del archivo firmado) si no está ya en ella
        /// </summary>
        private void AgregarArchivo(string ruta)
        {
            if (String.IsNullOrEmpty(ruta))
                return;
            foreach (ListViewItem item in lVArchivos.Items)
                if (item.SubItems[1].Text == ruta)
                    return;
            ListViewItem lvI = new ListViewItem((lVArchivos.Items.Count + 1).ToString());
            lvI.SubItems.Add(ruta);
            lVArchivos.Items.Add(lvI);
        }

        private void chkSign_Load(object sender, EventArgs e)
        {
            if (fileToSign != null)
                AgregarArchivo(fileToSign.FileNameSigned);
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
            while (lVArchivos.SelectedItems.Count > 0)
                lVArchivos.Items.Remove(lVArchivos.SelectedItems[0]);
            for (int i = 0; i < lVArchivos.Items.Count; i++)
                lVArchivos.Items[i].Text = (i + 1).ToString();
        }

        private void bVerificar_Click(object sender, EventArgs e)
        {
            if (lVArchivos.Items.Count == 0)
            {
                MessageBox.Show("Agregue los archivos firmados que desea verificar.", "Verificación de firmas");
                return;
            }
            new dlgSignVerify(lVArchivos.Items).ShowDialog();
        }

        private FileToSign fileToSign;
    }
}
