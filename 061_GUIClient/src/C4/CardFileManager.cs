/*
 * Provides one UTF-8 output file per card bit count, each named after a base path. On construction
 * it deletes files left over for bit counts 0 to 255.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace GUIClient.C4
{
    internal sealed class CardFileManager : IDisposable
    {
        private readonly string baseName;
        private readonly List<FileStream> files;

        public CardFileManager(string baseName)
        {
            if (baseName == null)
            {
                throw new ArgumentNullException("baseOutput");
            }
            this.baseName = baseName;
            this.files = new List<FileStream>();
            this.DeleteOldFiles();
        }

        public TextWriter BaseWriter { get; }

        /// <summary>
        /// Creates or overwrites the file for this bit count; the returned writer belongs to the
        /// caller.
        /// </summary>
        public TextWriter CreateWriter(int cardBits)
        {
            return new StreamWriter(new FileStream(this.CreateFileName(cardBits), FileMode.Create, FileAccess.Write), Encoding.UTF8);
        }

        public void Flush()
        {
            foreach (var stream in this.files)
            {
                stream.Flush();
            }
        }

        public void Dispose()
        {
            foreach (var stream in this.files)
            {
                stream.Dispose();
            }
        }

        private void DeleteOldFiles()
        {
            try
            {
                // File.Delete does nothing for a missing file, so only a missing directory ends
                // the loop early, through the catch below.
                for (var bits = 0; bits <= 255; ++bits)
                {
                    File.Delete(this.CreateFileName(bits));
                }
            }
            catch (DirectoryNotFoundException)
            {
                // Directory does not anymore exist
            }
        }

        private string CreateFileName(int cardBits)
        {
            var directory = Path.GetDirectoryName(this.baseName);
            var name = Path.GetFileNameWithoutExtension(this.baseName);
            var ext = Path.GetExtension(this.baseName);
            var fileName = string.Format("{0} ({1} bits){2}", name, cardBits, ext);
            return string.IsNullOrEmpty(directory) ? fileName : Path.Combine(directory, fileName);
        }
    }
}
