using System;
using System.Configuration;
using System.IO;

using co.com.lorvoro.kronos;
using co.com.lorvoro.kronos.authentications;
using co.com.lorvoro.kronos.response;
using co.com.lorvoro.kronos.utils;

namespace CertiFirmaNET
{
    /// <summary>
    /// Firmar y estampar: firma cada archivo como Firmar documentos y luego estampa el archivo firmado
    /// en la TSA de la configuración (urlTSA, politicaTSA, algoritmoTSA); la estampa queda en &lt;archivo firmado&gt;.tsr
    /// </summary>
    public class frmBrowseBatchEstampa : frmFirmaLote
    {
        public frmBrowseBatchEstampa()
        {
            this.Text = "...:: Firmar y estampar documentos ::...";
            this.gBArchivos.Text = "Archivos a firmar y estampar:";
            this.operacion = FileToSign.OPERATION.ESTAMPAR;
        }

        public frmBrowseBatchEstampa(FileToSign archivo)
            : this()
        {
            AgregarArchivo(archivo.FileName);
        }

        /// <summary>
        /// Estampa el archivo firmado; si no se puede, el error queda en el archivo y la firma se conserva
        /// </summary>
        public static void Estampar(FileToSign archivo)
        {
            try
            {
                string algoritmo = ConfigurationManager.AppSettings["algoritmoTSA"];
                byte[] resumen;
                //-- Se estampa el resumen para no cargar en memoria archivos grandes
                using (FileStream firmado = File.OpenRead(archivo.FileNameSigned))
                    resumen = TimeStampConstants.getHasHAlgorithm(algoritmo).ComputeHash(firmado);

                TSAProperties propiedades = new TSAProperties(ConfigurationManager.AppSettings["urlTSA"], ConfigurationManager.AppSettings["politicaTSA"],
                    resumen, true, algoritmo, new TSAWithoutAuthentication());
                ResponseTimeStamp estampa = new TimeStampObject(propiedades).stampObject();
                File.WriteAllBytes(archivo.FileNameSigned + ".tsr", estampa.getResponseTSR().TSRStampResponse);
            }
            catch (Exception ex)
            {
                archivo.Error = "no fue posible estampar: " + ex.Message;
            }
        }
    }
}
