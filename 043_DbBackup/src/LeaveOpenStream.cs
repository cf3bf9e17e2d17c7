using System;
using System.IO;

namespace DbBackup
{
    /// <summary>
    /// Passes reads and writes on to an inner stream that closing this one leaves open, and counts
    /// the bytes that went through: <see cref="Length"/> stays readable after closing.
    /// </summary>
    internal class LeaveOpenStream : Stream
    {
        private readonly Stream stream;
        private long length;

        internal LeaveOpenStream(Stream stream)
        {
            this.stream = stream;
        }

        public override bool CanRead => stream.CanRead;

        public override bool CanSeek => false;

        public override bool CanWrite => stream.CanWrite;

        /// <summary>Bytes read or written through this stream so far.</summary>
        public override long Length => length;

        public override long Position
        {
            get => length;
            set => throw new NotSupportedException();
        }

        public override void Flush() => stream.Flush();

        public override int Read(byte[] buffer, int offset, int count)
        {
            int read = stream.Read(buffer, offset, count);
            length += read;
            return read;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            stream.Write(buffer, offset, count);
            length += count;
        }

        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();

        public override void SetLength(long value) => throw new NotSupportedException();
    }
}
