using System.Collections.Generic;

namespace CertiFirmaNET
{
    /// <summary>
    /// Firmar documentos: cada archivo recibe una firma CMS adjunta en &lt;archivo&gt;.p7m
    /// (si ya es una firma se le agrega un firmante) y los resultados se muestran en dlgSignVerify
    /// </summary>
    public class frmBrowseBatch : frmFirmaLote
    {
        /// <summary>
        /// Forma de procesar el archivo en curso, la define Util.changestate
        /// </summary>
        public static State estado = State.NET;

        public frmBrowseBatch()
        {
            this.Text = "...:: Firmar documentos ::...";
        }

        /// <summary>
        /// Abre la pantalla con los archivos recibidos
        /// </summary>
        /// <param name="archivos">Rutas de los archivos a firmar</param>
        /// <param name="operacion">Operación a realizar sobre cada archivo</param>
        /// <param name="cerrarAlTerminar">Cierra la pantalla después de mostrar los resultados</param>
        public frmBrowseBatch(List<string> archivos, FileToSign.OPERATION operacion, bool cerrarAlTerminar)
            : this()
        {
            this.operacion = operacion;
            this.cerrarAlTerminar = cerrarAlTerminar;
            foreach (string ruta in archivos)
                AgregarArchivo(ruta);
        }
    }
}
