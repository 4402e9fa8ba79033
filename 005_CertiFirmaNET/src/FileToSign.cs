using System;

namespace CertiFirmaNET
{
    /// <summary>
    /// Archivo que se firma (o se verifica): ruta original, ruta del archivo firmado,
    /// operación pedida y resultado de la operación con el nombre del firmante
    /// </summary>
    public class FileToSign
    {
        /// <summary>
        /// Operación a realizar sobre el archivo
        /// </summary>
        public enum OPERATION { FIRMAR, ESTAMPAR }

        /// <summary>
        /// Resultado de la operación: firmado, cofirmado (se agregó un firmante a una firma existente) o error
        /// </summary>
        public enum OPERATION_RESULT { FIRMADO, COFIRMADO, ERROR }

        public FileToSign()
        {
        }

        public FileToSign(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; set; }

        public string FileNameSigned { get; set; }

        public OPERATION Operation { get; set; }

        public OPERATION_RESULT Result { get; set; }

        public string Signer { get; set; }

        /// <summary>
        /// Mensaje del error de la operación, nulo si no hubo error
        /// </summary>
        public string Error { get; set; }

        /// <summary>
        /// Texto del resultado de la operación para mostrar al usuario
        /// </summary>
        public string GetOperationResult()
        {
            string texto = Result == OPERATION_RESULT.FIRMADO ? "Firmado" : Result == OPERATION_RESULT.COFIRMADO ? "Cofirmado" : "No firmado";
            if (Operation == OPERATION.ESTAMPAR && Result != OPERATION_RESULT.ERROR && Error == null)
                texto += " y estampado";
            return Error == null ? texto : texto + ": " + Error;
        }
    }
}
