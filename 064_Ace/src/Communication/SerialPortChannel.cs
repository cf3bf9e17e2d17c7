/*
 * Opens a serial port through reflection on a port type resolved by name, without a compile-time
 * reference to it. If that type cannot be loaded, the constructor throws NotSupportedException.
 * Each Open overload builds the port with matching constructor arguments and passes it to
 * InternalOpen. InternalOpen configures the port and wraps its stream in a StreamPump, whose
 * listener feeds received bytes to OnData and pump exceptions to ForwardException. Writes and
 * open/close changes share m_channelSyncObject, and subclasses override InternalOpen,
 * InternalClose and OnData.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Reflection;

namespace Ace.Communication
{
    public class SerialPortChannel : AbstractCommunicationChannel
    {
        public SerialPortChannel()
        {
            if (s_serialPortType == null)
            {
                throw new NotSupportedException();
            }

            // The listener is created once and attached to each new pump, so a channel can be
            // reopened after Close.
            m_listener = new ReceiveListener(OnData, InternalWriterExceptionCaught);
        }

        public enum Parity
        {
            /// <summary>
            /// Numeric values go through Enum.ToObject on the reflected type, so they only carry
            /// meaning where they equal that type's values.
            /// </summary>
            None = 0,
            Odd,
            Even,
            Mark,
            Space
        }

        public enum StopBits
        {
            None = 0,
            One,
            Two,
            OnePointFive
        }

        /// <summary>
        /// Code page 28591 maps each byte to one character; the exception fallbacks make encoding a
        /// character above U+00FF throw instead of substituting.
        /// </summary>
        internal static readonly Encoding Latin1Encoding = Encoding.GetEncoding(28591, EncoderFallback.ExceptionFallback, DecoderFallback.ExceptionFallback);
        /// <summary>
        /// With throwOnError false, an unloadable type yields null, which the constructor turns
        /// into NotSupportedException.
        /// </summary>
        private static readonly Type s_serialPortType = Type.GetType(StringLookup.Get(-371263824), false);
        private static readonly Type s_parityType = Type.GetType(StringLookup.Get(-371263796), false);
        private static readonly Type s_stopBitsType = Type.GetType(StringLookup.Get(-371263900), false);

        public void Open(string portName)
        {
            if (m_disposed)
            {
                throw new ObjectDisposedException(StringLookup.Get(-371264014));
            }

            // Activator picks the port constructor whose parameters match the argument array; the
            // other overloads only add arguments.
            object serialPort = Activator.CreateInstance(s_serialPortType, new object[] { portName });
            InternalOpen(serialPort);
        }

        public void Open(string portName, int baudRate)
        {
            if (m_disposed)
            {
                throw new ObjectDisposedException(StringLookup.Get(-371264014));
            }

            object serialPort = Activator.CreateInstance(s_serialPortType, new object[] { portName, baudRate });
            InternalOpen(serialPort);
        }

        public void Open(string portName, int baudRate, Parity parity)
        {
            if (m_disposed)
            {
                throw new ObjectDisposedException(StringLookup.Get(-371264014));
            }

            object serialPort = Activator.CreateInstance(s_serialPortType, new object[] { portName, baudRate, Enum.ToObject(s_parityType, (int)parity) });
            InternalOpen(serialPort);
        }

        /// <summary>
        /// Parity may be a value of the reflected enum type, a name parsed case-insensitively, or a
        /// number; see ToEnum.
        /// </summary>
        public void Open(string portName, int baudRate, object parity)
        {
            if (m_disposed)
            {
                throw new ObjectDisposedException(StringLookup.Get(-371264014));
            }

            object serialPort = Activator.CreateInstance(s_serialPortType, new object[] { portName, baudRate, ToEnum(s_parityType, parity) });
            InternalOpen(serialPort);
        }

        public void Open(string portName, int baudRate, Parity parity, int dataBits)
        {
            if (m_disposed)
            {
                throw new ObjectDisposedException(StringLookup.Get(-371264014));
            }

            object serialPort = Activator.CreateInstance(s_serialPortType, new object[] { portName, baudRate, Enum.ToObject(s_parityType, (int)parity), dataBits });
            InternalOpen(serialPort);
        }

        public void Open(string portName, int baudRate, object parity, int dataBits)
        {
            if (m_disposed)
            {
                throw new ObjectDisposedException(StringLookup.Get(-371264014));
            }

            object serialPort = Activator.CreateInstance(s_serialPortType, new object[] { portName, baudRate, ToEnum(s_parityType, parity), dataBits });
            InternalOpen(serialPort);
        }

        public void Open(string portName, int baudRate, Parity parity, int dataBits, StopBits stopBits)
        {
            if (m_disposed)
            {
                throw new ObjectDisposedException(StringLookup.Get(-371264014));
            }

            object serialPort = Activator.CreateInstance(s_serialPortType, new object[] { portName, baudRate, Enum.ToObject(s_parityType, (int)parity), dataBits, Enum.ToObject(s_stopBitsType, (int)stopBits) });
            InternalOpen(serialPort);
        }

        public void Open(string portName, int baudRate, object parity, int dataBits, object stopBits)
        {
            if (m_disposed)
            {
                throw new ObjectDisposedException(StringLookup.Get(-371264014));
            }

            object serialPort = Activator.CreateInstance(s_serialPortType, new object[] { portName, baudRate, ToEnum(s_parityType, parity), dataBits, ToEnum(s_stopBitsType, stopBits) });
            InternalOpen(serialPort);
        }

        public void Close()
        {
            if (m_disposed)
            {
                throw new ObjectDisposedException(StringLookup.Get(-371264014));
            }

            // Closing an unopened or already closed channel throws; the overridden InternalClose
            // runs under the lock, e.g. ModemChannel hangs up first.
            lock (m_channelSyncObject)
            {
                if (m_port == null)
                {
                    throw new InvalidOperationException(ErrorMessages.CloseWithoutOpen());
                }

                InternalClose(true);
            }
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (m_disposed)
            {
                throw new ObjectDisposedException(StringLookup.Get(-371264014));
            }

            InternalWrite(buffer, offset, count);
        }
        #region Protected Internal Members
        protected internal void InternalWrite(byte[] buffer, int offset, int count)
        {
            lock (m_channelSyncObject)
            {
                // m_writer is null whenever the port is closed, so this is the open check.
                if (m_writer == null)
                {
                    throw new InvalidOperationException(ErrorMessages.CloseWithoutOpen());
                }

                m_writer.Write(buffer, offset, count);
            }
        }

        protected internal virtual void InternalOpen(object serialPort)
        {
            lock (m_channelSyncObject)
            {
                // Only an open channel rejects Open; after Close, m_port is null again and
                // reopening works.
                if (m_port != null)
                {
                    throw new InvalidOperationException(ErrorMessages.CanNotReOpen());
                }

                // Five properties are set before the method invoked below, and the encoding
                // property after it; the stream is then read and wrapped.
                s_serialPortType.GetProperty(StringLookup.Get(-371264038)).SetValue(serialPort, true);
                s_serialPortType.GetProperty(StringLookup.Get(-371264054)).SetValue(serialPort, true);
                s_serialPortType.GetProperty(StringLookup.Get(-371264198)).SetValue(serialPort, 1);
                s_serialPortType.GetProperty(StringLookup.Get(-371264217)).SetValue(serialPort, 1000);
                s_serialPortType.GetProperty(StringLookup.Get(-371264235)).SetValue(serialPort, -1);
                s_serialPortType.InvokeMember(StringLookup.Get(-371264136), BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public, null, serialPort, null);
                s_serialPortType.GetProperty(StringLookup.Get(-371264137)).SetValue(serialPort, Latin1Encoding);

                Stream stream = s_serialPortType.GetProperty(StringLookup.Get(-371264154)).GetValue(serialPort) as Stream;
                // m_port and m_writer are assigned last, so a failure in the reflective calls
                // leaves the channel closed.
                m_port = serialPort;
                m_writer = new StreamPump(stream, false, 4096);
                m_writer.AddListener(m_listener);
            }
        }

        protected internal virtual void InternalClose(bool explicitClose)
        {
            // Interlocked.Exchange lets only one caller take the pump, so repeated or concurrent
            // closes dispose it once; the port is taken the same way and disposed if it implements
            // IDisposable.
            StreamPump temporary = Interlocked.Exchange(ref m_writer, null);

            if (temporary != null)
            {
                // Only an explicit close detaches the listener; the finalizer path just disposes
                // the pump.
                if (explicitClose)
                {
                    temporary.RemoveListener(m_listener);
                }

                temporary.Dispose();
            }

            (Interlocked.Exchange(ref m_port, null) as IDisposable)?.Dispose();
        }

        /// <summary>
        /// Forwards received bytes unchanged; ModemChannel overrides this to split lines and detect
        /// mode changes.
        /// </summary>
        protected internal virtual void OnData(object sender, CommunicationChannelDataReceivedEventArgs eventArgs)
        {
            DataReceived(eventArgs.Buffer, eventArgs.Offset, eventArgs.Count);
        }
        #endregion
        protected override void Dispose(bool explicitDispose)
        {
            try
            {
                if (explicitDispose && !m_disposed)
                {
                    m_disposed = true;
                    // The barrier makes the flag visible to other threads before the port is
                    // closed.
                    Thread.MemoryBarrier();
                }
            }
            finally
            {
                // Only the explicit path takes the lock; base.Dispose runs in finally even if
                // closing throws.
                if (explicitDispose)
                {
                    lock (m_channelSyncObject)
                    {
                        InternalClose(explicitDispose);
                    }
                }
                else
                {
                    InternalClose(explicitDispose);
                }

                base.Dispose(explicitDispose);
            }
        }
        #region Private Static Methods
        private static object ToEnum(Type enumType, object enumValue)
        {
            // A value already of the reflected type is returned as is; "even" is parsed ignoring
            // case; 2 goes through Enum.ToObject. Null falls through to Enum.ToObject, which
            // throws ArgumentNullException.
            if (enumValue?.GetType() == enumType)
            {
                return enumValue;
            }

            string enumString = enumValue as string;

            return enumString == null ? Enum.ToObject(enumType, enumValue) : Enum.Parse(enumType, enumString, true);
        }
        #endregion
        #region Private Non Static Methods
        private void InternalWriterExceptionCaught(object sender, UnhandledExceptionEventArgs eventArgs)
        {
            // An ExceptionObject that is not an Exception is forwarded as null.
            ForwardException(eventArgs.ExceptionObject as Exception);
        }
        #endregion
        #region Private Member Variables
        private readonly ICommunicationChannelListener m_listener;
        private readonly object m_channelSyncObject = new object();
        private bool m_disposed;
        /// <summary>
        /// The reflected port instance; null while closed.
        /// </summary>
        private object m_port;
        private StreamPump m_writer;
        #endregion
    }
}
