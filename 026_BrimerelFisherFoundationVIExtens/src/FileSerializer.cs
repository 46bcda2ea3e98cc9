using System;
using System.IO;

namespace BrimerelFisher.Foundation.VIExtension
{
    /// <summary>
    /// Defines the serializer between the user control xap file and byte array
    /// </summary>
    public class FileSerializer
    {
        #region Public methods

        /// <summary>
        /// Converts the filestream to file
        /// </summary>
        /// <param name="filePath">The file path</param>
        /// <param name="stream">The byte array</param>
        public static bool ToFile(string filePath, byte[] stream)
        {
            // Closed in finally so the handle is released even when Write throws; the exception
            // still reaches the caller.
            FileStream fileStream = null;
            bool success = false;
            try
            {
                // An empty array writes nothing and returns false; a null array throws
                // NullReferenceException.
                if (!string.IsNullOrEmpty(filePath) && 0 < stream.Length)
                {
                    // FileMode.Create overwrites an existing file.
                    fileStream = new FileStream(filePath, FileMode.Create);
                    fileStream.Write(stream, 0, stream.Length);
                    success = true;
                }
            }
            finally
            {
                if (null != fileStream)
                    fileStream.Close();
            }
            return success;
        }

        /// <summary>
        /// Converts the file into stream
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static byte[] ToStream(string filePath)
        {
            FileStream fileStream = null;
            // Returned as null when the path is empty or the file does not exist.
            byte[] stream = null;
            try
            {
                if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
                {
                    fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                    // The buffer is sized to the whole file, so the entire file is held in memory.
                    stream = new byte[fileStream.Length];
                    fileStream.Read(stream, 0, Convert.ToInt32(fileStream.Length));
                }
            }
            finally
            {
                if (null != fileStream)
                    fileStream.Close();
            }
            return stream;
        }

        #endregion
    }
}
