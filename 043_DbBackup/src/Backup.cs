using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;

namespace DbBackup
{
    /// <summary>
    /// Backup job management class.
    /// Writes the data of all backup tasks into an encrypted and compressed backup file.
    /// </summary>
    internal class BackupJob : IDisposable
    {
        private readonly IAppView view;
        private readonly ProcessTasks processTasks;
        private readonly BackupStream backupStream;

        /// <summary>
        /// Total number of progress steps for the whole job; each task counts its Amount() plus one
        /// step for its own completion.
        /// </summary>
        private long totalCount;
        /// <summary>Upper bound of <see cref="progressCount"/> for the current task.</summary>
        private long limitCount;
        /// <summary>Count of backup complete.</summary>
        private long progressCount;

        /// <summary>Constructor.</summary>
        /// <param name="view">The view.</param>
        /// <param name="processTasks">Backup processing task.</param>
        /// <param name="filename">Backup file path.</param>
        /// <param name="password">Archive encryption password.</param>
        /// <remarks><paramref name="password"/> can not be <c>null</c>, but can be empty string.</remarks>
        internal BackupJob(IAppView view, ProcessTasks processTasks, string filename, string password)
        {
            this.view = view;
            this.processTasks = processTasks;
            backupStream = new BackupStream(filename, password, CryptoStreamMode.Write);
            return;
        }

        /// <summary>Resource disposal.</summary>
        public void Dispose()
        {
            backupStream.Dispose();
        }

        /// <summary>Main in asynchronous backup.</summary>
        internal async Task Run()
        {
            try
            {
                // Starts at 100 so the first NotifyProgress divides by a non-zero total and shows
                // 0% before the task amounts are known.
                progressCount = 0;
                totalCount = 100;
                NotifyProgress();

                // The view stays disabled until the finally block re-enables it, on success and on
                // failure alike.
                view.Disable();
                // Disposing the writer also disposes backupStream; BackupStream.Close checks its
                // closed flag, so the second close returns early.
                using (backupStream)
                using (var writer = new StreamWriter(backupStream))
                {
                    // get backup works
                    var works = processTasks.BackupTasks()
                        .Select(t => new KeyValuePair<IBackupTask, long>(t, t.Amount()))
                        .ToArray();
                    // One extra step per task covers the increment made after each task finishes.
                    // Example: amounts 3 and 5 give a total of 3+1 + 5+1 = 10.
                    totalCount = works.Sum(t => t.Value + 1);

                    foreach (var backupTask in works)
                    {
                        var task = backupTask.Key;
                        var divisions = backupTask.Value;
                        // Caps how far this task's own UpdateProgress calls may move progress, so
                        // a task that reports too often cannot eat into the next task's share.
                        limitCount = progressCount + divisions;
                        task.UpdateProgress = UpdateProgress;
                        await task.Backup(writer);
                        // Detached after the task so a late callback from a finished task cannot
                        // advance progress.
                        task.UpdateProgress = null;
                        progressCount++;
                        NotifyProgress();
                    }

                    // Flushes the writer's buffered characters into the backup stream before
                    // Close, so the header lengths written on close include them.
                    await writer.FlushAsync();
                    writer.Close();
                }
                // Forces 100% even if a task reported fewer steps than its Amount().
                progressCount = totalCount;
                NotifyProgress();
                view.ShowMessageBox(Properties.Resources.InfoBackupSucceeded,
                    Properties.Resources.InfoTitle,
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Information);
            }
            catch (Exception e)
            {
                // Any failure, including file creation or template errors, is shown to the user as
                // a message box instead of being rethrown.
                view.ShowMessageBox(e.Message, Properties.Resources.ErrorTitle,
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Error);
            }
            finally
            {
                // ReleaseJob runs before Enable in every outcome, so the view is released only
                // after the job has ended.
                view.ReleaseJob();
                view.Enable();
            }
        }

        private void UpdateProgress()
        {
            // Ignores calls beyond the task's limit, so progress never goes past the share given
            // to the current task.
            if (progressCount < limitCount)
            {
                progressCount++;
                NotifyProgress();
            }
        }

        /// <summary>Progress notification.</summary>
        private void NotifyProgress()
        {
            // Integer percentage; for example 7 of 10 steps gives 70. Multiplying before dividing
            // keeps small fractions from truncating to zero.
            var p = progressCount * 100 / totalCount; // [%] of work
            view.SetupProgress((int)p);
        }
    }

    /// <summary>Backup stream.</summary>
    internal class BackupStream : Stream
    {
        /// <summary>Stream operation mode.</summary>
        private readonly CryptoStreamMode mode;
        /// <summary>The header.</summary>
        private readonly BackupFileHeader header;
        /// <summary>Crypto Algorithm instance.</summary>
        private readonly ICryptoTransform transform;
        /// <summary>File stream of ciphertext.</summary>
        private readonly Stream fileStream;
        /// <summary>Stream on the ciphertext side of the <see cref="CryptoStream"/>.</summary>
        private readonly Stream encryptedData;
        /// <summary>The <see cref="CryptoStream"/> instance.</summary>
        private readonly Stream cryptoCipher;
        /// <summary>Stream on the ciphertext side of the <see cref="GZipStream"/>.</summary>
        private readonly Stream compressedData;
        /// <summary>The <see cref="GZipStream"/> instance.</summary>
        private readonly Stream compress;
        /// <summary>Stream on the plaintext side of the <see cref="GZipStream"/>.</summary>
        private readonly Stream plainTextData;
        /// <summary>Closed if <c>true</c>.</summary>
        private bool closed;

        /// <summary>Creates a stream instance.</summary>
        /// <param name="filename">File path.</param>
        /// <param name="password">Password.</param>
        /// <param name="mode">Stream mode.</param>
        internal BackupStream(string filename, string password, CryptoStreamMode mode)
            : this(CreateStream(filename, mode), password, mode)
        {
        }

        /// <summary>Opens the backup file for the given mode.</summary>
        /// <returns>File stream.</returns>
        private static Stream CreateStream(string filename, CryptoStreamMode mode)
        {
            switch (mode)
            {
                case CryptoStreamMode.Read:
                    return File.OpenRead(filename);

                case CryptoStreamMode.Write:
                    return File.Create(filename);
            }
            throw new ArgumentException();
        }

        /// <summary>Private constructor.</summary>
        private BackupStream(Stream fileStream, string password, CryptoStreamMode mode)
        {
            this.fileStream = fileStream;
            this.mode = mode;
            // Salt and IV are both 16 bytes: the PBKDF2 salt and one AES block used as the
            // starting counter.
            header = new BackupFileHeader(16, 16);

            const int Bits = 128;

            var algorithm = Aes.Create();
            algorithm.KeySize = Bits;
            algorithm.BlockSize = Bits;
            // ECB with no padding gives a raw single-block AES encryptor. RalleniaTransform builds the
            // counter sequence on top of it, so this is not plain ECB over the data.
            algorithm.Mode = CipherMode.ECB; // to form the counter externally
            algorithm.Padding = PaddingMode.None;   // don't care the multiple of 16

            CompressionMode cm;

            switch (mode)
            {
                case CryptoStreamMode.Read:
                    {
                        cm = CompressionMode.Decompress;
                        // header
                        var headerBytes = new byte[header.Size];
                        // The fixed-size header must be read in full before any key material
                        // exists; a short file is rejected here.
                        if (this.fileStream.Read(headerBytes, 0, headerBytes.Length) != headerBytes.Length)
                        {
                            throw new InvalidDataException();
                        }
                        header.Contents = headerBytes;
                        using (var p = new Rfc2898DeriveBytes(password, header.Salt))
                        {
                            // Bits >> 3 turns 128 bits into 16 bytes, the AES-128 key length. The
                            // key comes from the password and the salt stored in the header.
                            algorithm.Key = p.GetBytes(Bits >> 3);
                        }
                        algorithm.IV = header.IV;
                    }
                    break;

                case CryptoStreamMode.Write:
                    {
                        cm = CompressionMode.Compress;
                        // A fresh random IV for each file means the same password never reuses a
                        // counter sequence across backups.
                        algorithm.GenerateIV();
                        // IV and salt recording
                        using (var p = new Rfc2898DeriveBytes(password, 16))
                        {
                            header.Salt = p.Salt;
                            algorithm.Key = p.GetBytes(Bits >> 3);
                        }
                        header.IV = algorithm.IV;
                        // write IV(used as initial counter) and salt
                        var headerBytes = header.Contents;
                        // The length fields are still zero at this point. Close seeks back and
                        // rewrites the header once the lengths are known.
                        this.fileStream.Write(headerBytes, 0, headerBytes.Length);
                    }
                    break;

                default:
                    throw new ArgumentException();
            }

            transform = new RalleniaTransform(algorithm);
            // The LeaveOpenStream wrappers stop each inner stream from being closed by the layer
            // above, so Close can shut layers down in a set order and still seek fileStream to
            // rewrite the header.
            encryptedData = new LeaveOpenStream(this.fileStream);
            cryptoCipher = new CryptoStream(encryptedData, transform, mode);
            compressedData = new LeaveOpenStream(cryptoCipher);
            // Layering: plaintext, then GZip, then RALLENIA encryption, then file. Compression comes
            // before encryption because ciphertext does not compress.
            compress = new GZipStream(compressedData, cm, true);
            plainTextData = new LeaveOpenStream(compress);
        }

        /// <summary>Returns the length of the plain text data.</summary>
        /// <returns>Expanded data length.</returns>
        internal long GetPlainLength()
        {
            return plainTextData.Length;
        }

        /// <summary>Returns the plain text length recorded in the header.</summary>
        internal long GetHeaderLength()
        {
            return header.Plain;
        }

        /// <summary>Resource disposal.</summary>
        /// <param name="disposing">Is resource disposal.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                plainTextData.Dispose();
                compress.Dispose();
                compressedData.Dispose();
                cryptoCipher.Dispose();
                encryptedData.Dispose();
                fileStream.Dispose();
                transform.Dispose();
                closed = true;
            }
            base.Dispose(disposing);
        }

        /// <summary>Handing over and closing all streams.</summary>
        public override void Close()
        {
            if (closed)
            {
                return;
            }
            closed = true;

            // close in reverse order
            plainTextData.Close();
            compress.Close();
            compressedData.Close();
            cryptoCipher.Close();
            encryptedData.Close();

            // After closing the output stream, the remaining data is flushed.
            // Since the data length is unknown until then.
            // Therefore, the header update is not written until then.
            if (mode == CryptoStreamMode.Write)
            {
                // Lengths are read after the layers are closed, so they include the final GZip and
                // cipher output.
                header.Plain = plainTextData.Length;
                header.Compressed = compressedData.Length;
                var headerBytes = header.Contents;
                // The file stream must be seekable to rewrite the header; this relies on
                // File.Create returning one.
                fileStream.Seek(0, SeekOrigin.Begin);
                fileStream.Write(headerBytes, 0, headerBytes.Length);
            }
            // Closed last, after the header rewrite, because every inner layer wraps it.
            fileStream.Close();
        }

        public override bool CanRead
        {
            get
            {
                return mode == CryptoStreamMode.Read && plainTextData.CanRead;
            }
        }
        public override bool CanSeek
        {
            get
            {
                return false;
            }
        }
        public override bool CanWrite
        {
            get
            {
                return mode == CryptoStreamMode.Write && plainTextData.CanWrite;
            }
        }
        public override long Length
        {
            get
            {
                throw new NotSupportedException();
            }
        }
        public override long Position
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>Flushes the internal buffer.</summary>
        public override void Flush()
        {
            plainTextData.Flush();
            compress.Flush();
            compressedData.Flush();
            cryptoCipher.Flush();
            encryptedData.Flush();
            fileStream.Flush();
        }

        /// <summary>Read processing.</summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            return plainTextData.Read(buffer, offset, count);
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        /// <summary>Write processing.</summary>
        /// <param name="buffer">Buffer containing data.</param>
        /// <param name="offset">Offset in the buffer to read data.</param>
        /// <param name="count">the count of bytes to be written in the stream.</param>
        public override void Write(byte[] buffer, int offset, int count)
        {
            plainTextData.Write(buffer, offset, count);
        }

        /// <summary>Read a byte.</summary>
        /// <returns>Byte value.</returns>
        public override int ReadByte()
        {
            return plainTextData.ReadByte();
        }

        public override Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            return plainTextData.ReadAsync(buffer, offset, count, cancellationToken);
        }

        /// <summary>Flushes the internal buffer.</summary>
        /// <remarks>Synchronization is on the caller.</remarks>
        public override async Task FlushAsync(CancellationToken cancellationToken)
        {
            await plainTextData.FlushAsync(cancellationToken);
            await compress.FlushAsync(cancellationToken);
            await compressedData.FlushAsync(cancellationToken);
            await cryptoCipher.FlushAsync(cancellationToken);
            await encryptedData.FlushAsync(cancellationToken);
            await fileStream.FlushAsync(cancellationToken);
        }

        /// <summary>Write processing asynchronously.</summary>
        /// <param name="buffer">Buffer containing data.</param>
        /// <param name="offset">Offset in the buffer to read data.</param>
        /// <param name="count">the count of bytes to be written in the stream.</param>
        /// <param name="cancellationToken">The notification of cancelling.</param>
        /// <returns>The task.</returns>
        public override Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            return plainTextData.WriteAsync(buffer, offset, count, cancellationToken);
        }
    }
}
