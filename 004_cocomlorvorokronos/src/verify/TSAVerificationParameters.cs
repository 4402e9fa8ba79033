using System;
using co.com.lorvoro.kronos.exception;

namespace co.com.lorvoro.kronos.verify
{
	/// <summary>
	/// Esta clase contiene los parámetros necesarios que se deben ser inyectados
	/// en kronos-core para realizar el proceso de verificación de un Sello de
	/// Tiempo.
	/// </summary>

    [Serializable]
    public class TSAVerificationParameters
    {
        //* Bytes del archivo con extensión tsr, que contiene la estampa de tiempo.
        private byte[] bytesTSR;
        //* Bytes del archivo que debe ser estampado, o sea, del atributo 'content'
        //* de la estampa de tiempo.
        private byte[] bytesStampedFile;
        //* Indica si 'bytesStampedFile', contiene un Hash o el documento que se
        //* debe estampar.
        private bool isHash;

        /// <summary>
        /// Holds the raw bytes of the .tsr response; validate() rejects null or empty.
        /// </summary>
        public byte[] BytesTSR
        {
            get { return bytesTSR; }
            set { this.bytesTSR = value; }
        }

        /// <summary>
        /// Must be the same bytes that were stamped; a one-byte difference in the document or hash
        /// changes what verification compares.
        /// </summary>
        public byte[] BytesStampedFile
        {
            get { return bytesStampedFile; }
            set { this.bytesStampedFile = value; }
        }

        /// <summary>
        /// When false the bytes are the document itself; when true they are taken as an already
        /// computed hash.
        /// </summary>
        public bool IsHash
        {
            get { return isHash; }
            set { this.isHash = value; }
        }

        /// <summary>
        ///  Constructor de la clase TSAVerificationParameters
        /// </summary>

        public TSAVerificationParameters(byte[] bytesTSR, byte[] bytesStampedFile, bool isHash)
        {
            // Stores the arrays as given, without copying and without checks; call validate()
            // before use.
            this.bytesTSR = bytesTSR;
            this.bytesStampedFile = bytesStampedFile;
            this.isHash = isHash;
        }

        /// <summary>
        /// Valida que los atributos de la clase no sean vacíos.
        /// </summary>
        /// <exception cref="KronosException"> KronosException</exception>        

        public void validate()
        {
            // Null and zero-length are both rejected, so an empty file read from disk fails here
            // rather than later in verification.
            if (bytesTSR == null || bytesTSR.Length == 0)
            {
                throw new KronosException(KronosException.getMessage("T104") + " Los bytes de la estampa no pueden estar vacíos.");
            }

            // Checked after the token, so when both are empty only the token error is reported.
            if (bytesStampedFile == null || bytesStampedFile.Length == 0)
            {
                throw new KronosException(KronosException.getMessage("T104") + " Los bytes del archivo estampado no pueden estar vacíos.");
            }
        }
    }
}
