using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Classic.Config
{
    /// <summary>
    /// Read-only stream over one of the family's definition files (Device.Menu.xml, Types.Qt.xml, XmlPanelAssemblies.Qt.xml,
    /// DeviceLocationDGP16.xml...), embedded as manifest resources of this assembly.
    /// </summary>
    public class LoaderStream : Stream
    {
        private readonly Stream inner;

        public LoaderStream(string name)
        {
            var assembly = typeof(LoaderStream).Assembly;
            var resource = assembly.GetManifestResourceNames()
                .FirstOrDefault(n => n == name || n.EndsWith("." + name, StringComparison.OrdinalIgnoreCase));
            if (resource == null)
                throw new FileNotFoundException("Definition file not found: " + name, name);
            inner = assembly.GetManifestResourceStream(resource);
        }

        public override bool CanRead { get { return true; } }
        public override bool CanSeek { get { return inner.CanSeek; } }
        public override bool CanWrite { get { return false; } }
        public override long Length { get { return inner.Length; } }

        public override long Position
        {
            get { return inner.Position; }
            set { inner.Position = value; }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return inner.Read(buffer, offset, count);
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            return inner.Seek(offset, origin);
        }

        public override void Flush()
        {
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                inner.Dispose();
            base.Dispose(disposing);
        }
    }
}
