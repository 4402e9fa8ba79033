// Stand-in del administrador de certificados de Windows (certmgr.exe), que el botón Almacén abre
// desde la carpeta del programa: una ventana con los almacenes de certificados del usuario actual
// y los certificados del almacén elegido (emitido para, emitido por, fecha de expiración).
using System;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace certmgr
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new frmAlmacenes());
        }
    }

    class frmAlmacenes : Form
    {
        private ListBox lstAlmacenes = new ListBox { Dock = DockStyle.Left, Width = 170 };
        private ListView lvCertificados = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };

        public frmAlmacenes()
        {
            Text = "Certificados - Usuario actual";
            Width = 760;
            Height = 420;
            lvCertificados.Columns.Add("Emitido para", 220);
            lvCertificados.Columns.Add("Emitido por", 220);
            lvCertificados.Columns.Add("Fecha de expiración", 130);
            lstAlmacenes.Items.AddRange(Enum.GetNames(typeof(StoreName)));
            lstAlmacenes.SelectedIndexChanged += delegate { ListarCertificados(); };
            Controls.Add(lvCertificados);
            Controls.Add(lstAlmacenes);
            lstAlmacenes.SelectedItem = StoreName.Root.ToString();
        }

        /// <summary>
        /// Muestra los certificados del almacén elegido.
        /// </summary>
        private void ListarCertificados()
        {
            lvCertificados.Items.Clear();
            X509Store almacen = new X509Store((StoreName)Enum.Parse(typeof(StoreName), (string)lstAlmacenes.SelectedItem), StoreLocation.CurrentUser);
            almacen.Open(OpenFlags.ReadOnly);
            foreach (X509Certificate2 certificado in almacen.Certificates)
                lvCertificados.Items.Add(new ListViewItem(new[] { certificado.GetNameInfo(X509NameType.SimpleName, false),
                    certificado.GetNameInfo(X509NameType.SimpleName, true), certificado.NotAfter.ToShortDateString() }));
            almacen.Close();
        }
    }
}
