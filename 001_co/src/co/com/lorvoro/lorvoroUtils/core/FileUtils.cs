using System;
using System.IO;
using System.Text;
using co.com.lorvoro.lorvoroException.core;

namespace co.com.lorvoro.lorvoroUtils.core
{
    /// <summary>
    /// Class that represent facilities related to manage file activities
    /// </summary>
    public class FileUtils
    {
        /// <summary>
        /// Method that loads a file in byte arrays
        /// </summary>
        /// <param name="fileName">File to load</param>
        /// <returns>The readed bytes of file</returns>
        public static byte[] loadFile(String fileName)
        {
            try
            {
                // The whole file is held in memory at once.
                return File.ReadAllBytes(fileName);
            }
            catch (ArgumentNullException e)
            {
                // ArgumentNullException must be caught before ArgumentException, and the three
                // path and file exceptions before IOException, because they derive from them.
                // Otherwise the broader catch would take them and report the wrong code.
                throw new LorvoroException(8, e);
            }
            catch (ArgumentException e)
            {
                throw new LorvoroException(9, e);
            }
            catch (PathTooLongException e)
            {
                throw new LorvoroException(10, e);
            }
            catch (DirectoryNotFoundException e)
            {
                throw new LorvoroException(11, e);
            }
            catch (FileNotFoundException e)
            {
                throw new LorvoroException(12, e);
            }
            catch (IOException e)
            {
                throw new LorvoroException(13, e);
            }
            catch (UnauthorizedAccessException e)
            {
                throw new LorvoroException(14, e);
            }
            catch (NotSupportedException e)
            {
                throw new LorvoroException(15, e);
            }
            catch (System.Security.SecurityException e)
            {
                throw new LorvoroException(16, e);
            }
            catch (Exception e)
            {
                // Code 0 covers any exception not listed above.
                throw new LorvoroException(0, e);
            }
        }

        /// <summary>
        /// Writes all bytes to the file, creating it or overwriting an existing one. Codes follow
        /// the same mapping as loadFile, so a failing path reports the same number for reading and
        /// writing.
        /// </summary>
        public static void saveFile(String fileName, byte[] data)
        {
            try
            {
                File.WriteAllBytes(fileName, data);
            }
            catch (ArgumentNullException e)
            {
                throw new LorvoroException(8, e);
            }
            catch (ArgumentException e)
            {
                throw new LorvoroException(9, e);
            }
            catch (PathTooLongException e)
            {
                throw new LorvoroException(10, e);
            }
            catch (DirectoryNotFoundException e)
            {
                throw new LorvoroException(11, e);
            }
            catch (FileNotFoundException e)
            {
                throw new LorvoroException(12, e);
            }
            catch (IOException e)
            {
                throw new LorvoroException(13, e);
            }
            catch (UnauthorizedAccessException e)
            {
                throw new LorvoroException(14, e);
            }
            catch (NotSupportedException e)
            {
                throw new LorvoroException(15, e);
            }
            catch (System.Security.SecurityException e)
            {
                throw new LorvoroException(16, e);
            }
            catch (Exception e)
            {
                throw new LorvoroException(0, e);
            }
        }

        /// <summary>
        /// Method that changes encoding of bytes array
        /// </summary>
        /// <param name="source">Original encoding</param>
        /// <param name="target">Target encoding</param>
        /// <param name="bytes2convert">bytes to convert</param>
        /// <returns>bytes with the new encoding</returns>
        public static byte[] changeEncoding(Encoding source, Encoding target, byte[] bytes2convert)
        {
            try
            {
                // Decodes with source, then encodes with target. Codes 18 and 19 only arise when
                // an encoding uses exception fallbacks; default fallbacks substitute characters
                // instead of throwing.
                return Encoding.Convert(source, target, bytes2convert);
            }
            catch (ArgumentNullException e)
            {
                throw new LorvoroException(17, e);
            }
            catch (DecoderFallbackException e)
            {
                throw new LorvoroException(18, e);
            }
            catch (EncoderFallbackException e)
            {
                throw new LorvoroException(19, e);
            }
            catch (Exception e)
            {
                throw new LorvoroException(0, e);
            }
        }

        /// <summary>
        /// Method that convert a string in base64 to byte array
        /// </summary>
        /// <param name="string2convert">the original string</param>
        /// <returns>the bytes that represent the string in base64</returns>
        public static byte[] convertFromBase64String(String string2convert)
        {
            try
            {
                // Code 20 is shared with convertToBase64Bytes for null input. Code 21 is raised
                // for malformed text, for example a length that is not a multiple of four once
                // whitespace is ignored.
                return Convert.FromBase64String(string2convert);
            }
            catch (ArgumentNullException e)
            {
                throw new LorvoroException(20, e);
            }
            catch (FormatException e)
            {
                throw new LorvoroException(21, e);
            }
            catch (Exception e)
            {
                throw new LorvoroException(0, e);
            }
        }

        /// <summary>
        /// Method that convert a byte array to its representation in string base64
        /// </summary>
        /// <param name="byteArray2convert">the original byte array</param>
        /// <returns>the string that represents de byte array in base64</returns>
        public static String convertToBase64Bytes(byte[] byteArray2convert)
        {
            try
            {
                // An empty array gives an empty string.
                return Convert.ToBase64String(byteArray2convert);
            }
            catch (ArgumentNullException e)
            {
                throw new LorvoroException(20, e);
            }
            catch (Exception e)
            {
                throw new LorvoroException(0, e);
            }

        }

        /// <summary>
        /// Copies from input stream to output stream
        /// reference https://stackoverflow.com/a/221941
        /// </summary>
        /// <param name="input"></param>
        /// <param name="output"></param>
        public static void CopyStream(Stream input, Stream output)
        {
            // Copies in 32 KB blocks, and a read returning 0 ends the copy.
            byte[] buffer = new byte[32768];
            // Copying starts at the input's current position, not at its beginning. Reading
            // Position needs a seekable stream. Exceptions here are not wrapped in
            // LorvoroException.
            var initialPosition = input.Position;
            while (true)
            {
                int read = input.Read(buffer, 0, buffer.Length);
                if (read > 0)
                {
                    output.Write(buffer, 0, read);
                }
                else
                {
                    break;
                }
            }

            // The input is rewound to where copying started so the caller can read it again. The
            // output is left at its end and is neither flushed nor rewound.
            input.Position = initialPosition;
        }

    }


}
