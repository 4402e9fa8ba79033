namespace CertiFirmaNET
{
    /// <summary>
    /// Forma de procesar un archivo firmado: NET con SignedCms de .NET en memoria;
    /// JAVA con las bibliotecas portadas de Java (BouncyCastle por flujo para archivos
    /// grandes, iTextSharp para los PDF)
    /// </summary>
    public enum State
    {
        NET,
        JAVA
    }
}
