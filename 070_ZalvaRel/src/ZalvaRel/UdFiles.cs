using System;
using System.IO;
using System.IO.Compression;
using UdPluginApi.Utilities;
using ZalvaRel.Tools;

namespace ZalvaRel
{
    /// <summary>
    /// The class members of this static class are convenience methods to the System.IO namespace of .NET.
    /// </summary>
    public static class UdFiles
    {
        #region Methods

        /// <summary>
        /// Unzip from a serialized byte array to file using XZ (LZMA) with a fallback option for the .NET
        /// implementation (GZip).
        /// </summary>
        /// <param name="failureLog">The failure log to be used for logging failures. <b>Must not</b> be
        /// <see langword="null"/>.</param>
        /// <param name="content">The serialized byte array to be unzipped.</param>
        /// <param name="fileName">The file to which the unzipped file shall be saved to.</param>
        /// <returns><see langword="true"/> when the unzipping succeeded, otherwise <see langword="false"/>.</returns>
        public static bool UnzipByteArrayToFile(IUdFailureLog failureLog, byte[] content, string fileName)
        {
            // XZ is tried first. A null result, from a failed start or a nonzero exit, leads to
            // the GZip attempt on the original bytes.
            byte[] data = unzipWithXz(failureLog, content);
            if (data != null)
            {
                // unzip with XZ
                using (Stream source = new MemoryStream(data))
                {
                    unzip(source, fileName);
                }
                // XZ output is fully in memory before it is written, so the 8 MB cap in unzip only
                // limits the file written, not the memory used.
                return true;
            }
            // unzip with GZip
            using (Stream source = new MemoryStream(content))
            using (Stream decompression = new GZipStream(source, CompressionMode.Decompress))
            {
                try
                {
                    unzip(decompression, fileName);
                }
                catch (InvalidDataException ex)
                {
                    if (failureLog.LogOn)
                        failureLog.Write($@"[UdFiles|UnzipByteArrayToFile|(1)] content=""{content}""; fileName=""{fileName}""; ex=""{ex}""");
                    // Corrupt GZip data is logged and turned into the same FileLoadException used
                    // for oversize output, so callers see one failure type.
                    throw new FileLoadException(ResourceStrings.ResourceText15());
                }
            }
            return true;
        }

        private static void unzip(Stream source, string fileName)
        {
            // FileMode.Create truncates an existing file. When the cap throws, a partial file of
            // just over 8 MB is left behind.
            using (FileStream decompressedFile = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                byte[] buffer = new byte[8 * 1024];
                int amount;
                while ((amount = source.Read(buffer, 0, buffer.Length)) > 0)
                {
                    decompressedFile.Write(buffer, 0, amount);
                    // The size is checked after each write of up to 8 KB, so the file can exceed
                    // 8,388,608 bytes by at most one buffer before the exception.
                    if (decompressedFile.Length > 8 * 1024 * 1024)
                    {
                        throw new FileLoadException(ResourceStrings.ResourceText15());
                    }
                }
            }
        }

        /// <summary>
        /// Zips with XZ (LZMA) with a fallback option for the .NET implementation (GZip).
        /// </summary>
        /// <param name="failureLog">The failure log to be used for logging failures. <b>Must not</b> be
        /// <see langword="null"/>.</param>
        /// <param name="content">The serialized byte array to be zipped.</param>
        /// <returns>The zipped serialized byte array.</returns>
        public static byte[] ZipByteArray(IUdFailureLog failureLog, byte[] content)
        {
            byte[] data = zipWithXz(failureLog, content);
            if (data != null)
            {
                // zip with XZ
                return data;
            }
            // zip with GZip
            using (MemoryStream destination = new MemoryStream())
            using (GZipStream compression = new GZipStream(destination, CompressionMode.Compress))
            {
                compression.Write(content, 0, content.Length);
                // GZipStream is closed before ToArray so the final block and footer are flushed.
                // MemoryStream.ToArray still works after the stream is closed.
                compression.Close();
                return destination.ToArray();
            }
        }

        #endregion

        #region Methods (Auxiliary)

        private static byte[] unzipWithXz(IUdFailureLog failureLog, byte[] content)
        {
            using (MemoryStream input = new MemoryStream(content))
            using (MemoryStream output = new MemoryStream())
            {
                try
                {
                    UdXz udXz = new UdXz(failureLog, "-d");
                    // Only exit code 0 counts as success. Any other code sends the caller to the
                    // GZip path.
                    return udXz.Execute(input, output) == 0 ? output.ToArray() : null;
                }
                catch (Exception ex)
                {
                    if (failureLog.LogOn)
                        failureLog.Write($@"[UdFiles|unzipWithXz|(1)] content=""{content}""; ex=""{ex}""");
                }
                return null;
            }
        }

        private static byte[] zipWithXz(IUdFailureLog failureLog, byte[] content)
        {
            using (MemoryStream input = new MemoryStream(content))
            using (MemoryStream output = new MemoryStream())
            {
                try
                {
                    UdXz udXz = new UdXz(failureLog, "-c");
                    // The "-c" argument is passed to the bundled tool for compression. A nonzero
                    // exit leads to GZip output instead.
                    return udXz.Execute(input, output) == 0 ? output.ToArray() : null;
                }
                catch (Exception ex)
                {
                    if (failureLog.LogOn)
                        failureLog.Write($@"[UdFiles|zipWithXz|(1)] content=""{content}""; ex=""{ex}""");
                }
                return null;
            }
        }

        #endregion
    }
}
