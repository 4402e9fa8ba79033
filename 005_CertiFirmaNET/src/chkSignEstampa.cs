using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

using co.com.lorvoro.commons;
using co.com.lorvoro.kronos.response;
using co.com.lorvoro.kronos.verify;

namespace CertiFirmaNET
{
    /// <summary>
    /// Verificar estampa: comprueba con kronos que la estampa de tiempo (.tsr) corresponde al archivo
    /// y muestra la fecha, la TSA y el algoritmo de la estampa
    /// </summary>
    public partial class chkSignEstampa : Form
    {
        public chkSignEstampa()
        {
            InitializeComponent();
        }

        public chkSignEstampa(FileToSign fileToSign)
            : this()
        {
            AsignarArchivo(fileToSign.FileName);
        }

        /// <summary>
        /// Asigna el archivo y su estampa: si la ruta es una estampa, el archivo es la misma ruta sin ".tsr";
        /// si no, la estampa es &lt;archivo&gt;.tsr cuando existe
        /// </summary>
        private void AsignarArchivo(string ruta)
        {
            if (Path.GetExtension(ruta) == ".tsr")
            {
                txtEstampa.Text = ruta;
                txtArchivo.Text = ruta.Substring(0, ruta.Length - 4);
            }
            else
            {
                txtArchivo.Text = ruta;
                txtEstampa.Text = File.Exists(ruta + ".tsr") ? ruta + ".tsr" : "";
            }
        }

        private void bArchivo_Click(object sender, EventArgs e)
        {
            if (oFDArchivo.ShowDialog() == DialogResult.OK)
                AsignarArchivo(oFDArchivo.FileName);
        }

        private void bEstampa_Click(object sender, EventArgs e)
        {
            if (oFDEstampa.ShowDialog() == DialogResult.OK)
                txtEstampa.Text = oFDEstampa.FileName;
        }

        private void bVerificar_Click(object sender, EventArgs e)
        {
            if (!File.Exists(txtArchivo.Text) || !File.Exists(txtEstampa.Text))
            {
                txtResultado.Text = "Seleccione el archivo estampado y su estampa de tiempo (.tsr).";
                return;
            }
            try
            {
                TSAVerificationParameters parametros = new TSAVerificationParameters(File.ReadAllBytes(txtEstampa.Text), File.ReadAllBytes(txtArchivo.Text), false);
                ResponseTimeStamp respuesta = new TimeStampVerify(parametros).verifyStamp();
                if (respuesta.isExito())
                {
                    TSR tsr = respuesta.getResponseTSR();
                    txtResultado.Text = "Estampa válida\r\nFecha de la estampa: " + tsr.TimeStamp + "\r\nTSA: " + tsr.TsaName + "\r\nAlgoritmo: " + tsr.HashAlgorithm;
                }
                else
                {
                    StringBuilder resultado = new StringBuilder("Estampa no válida");
                    foreach (MessageResponse mensaje in respuesta.getMessageResponse())
                        resultado.Append("\r\n" + mensaje.getCodigo() + ": " + mensaje.getMensaje());
                    txtResultado.Text = resultado.ToString();
                }
            }
            catch (Exception ex)
            {
                txtResultado.Text = "Estampa no válida\r\n" + ex.Message;
            }
        }
    }
}
