using System;
using System.Collections.Generic;
using System.IO;

namespace CertiFirmaNET
{
    /// <summary>
    /// Utilidades de la aplicación
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// Tamaño máximo (bytes) de un archivo que SignedCms procesa en memoria; los mayores se procesan por flujo
        /// </summary>
        public const long TamanoMaximoEnMemoria = 32L * 1024 * 1024;

        /// <summary>
        /// Convierte una cadena "clave=valor, clave=valor" (un nombre distinguido) o "clave=valor;clave=valor" en un diccionario
        /// </summary>
        public static Dictionary<string, string> StringToDictionary(string cadena)
        {
            Dictionary<string, string> diccionario = new Dictionary<string, string>();
            foreach (string par in cadena.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int igual = par.IndexOf('=');
                if (igual > 0)
                    diccionario[par.Substring(0, igual).Trim()] = par.Substring(igual + 1).Trim();
            }
            return diccionario;
        }

        /// <summary>
        /// Define en frmBrowseBatch.estado cómo se procesa el archivo: State.NET si SignedCms lo maneja en memoria,
        /// State.JAVA para los PDF que se verifican (su firma va dentro del documento) y los archivos demasiado grandes
        /// </summary>
        /// <param name="path">Ruta del archivo</param>
        /// <param name="firmar">true al firmar (un PDF se firma como cualquier archivo), false al verificar</param>
        public static void changestate(string path, bool firmar)
        {
            if ((!firmar && Path.GetExtension(path) == ".pdf") || new FileInfo(path).Length > TamanoMaximoEnMemoria)
                frmBrowseBatch.estado = State.JAVA;
            else
                frmBrowseBatch.estado = State.NET;
        }
    }
}
