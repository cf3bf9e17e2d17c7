/*
 * Drives a modem over a serial port in two modes: in command mode, AT commands are written and
 * incoming bytes are split into lines; in data mode, bytes pass straight through to DataReceived.
 * A line beginning with CONNECT enters data mode and a NO CARRIER match leaves it, each raising
 * OnLine asynchronously. WriteCommand blocks on m_awaitCommandEcho until the receive path hands
 * over a response line that does not start with AT. When the modem is online, WriteCommand first
 * sends the +++ escape after the guard delay and waits for OK. WriteCommand takes
 * m_awaitCommandEcho before m_channelSyncObject.
 */
using System;
using System.Text;
using System.Threading;

namespace Ace.Communication
{
    public partial class ModemChannel : SerialPortChannel
    {
        public ModemChannel() { }
        public const int MinimumEscapePrompDelay = 0;
        public const int MaximumEscapePromptDelay = 4000;

        public event EventHandler<ModemLineEventArgs> OnLine;

        public event EventHandler<ModemEchoEventArgs> OnEcho;

        public int EscapePromptDelay
        {
            get
            {
                return m_escapePromptDelay;
            }
            set
            {
                // Accepts 0 to 4000 inclusive; 0 makes InstallCommandAssembler send the escape
                // without waiting.
                if (value < 0 || value > MaximumEscapePromptDelay)
                {
                    throw new ArgumentException(ErrorMessages.InvalidArgument(), StringLookup.Get(-371263523));
                }

                m_escapePromptDelay = value;
            }
        }

        public bool WriteCommand(string command, int timeout)
        {
            // Latin1Encoding throws on characters outside ISO-8859-1, so such a command fails here
            // before validation.
            byte[] bytes = Latin1Encoding.GetBytes(command);

            if (!IsValidCommand(bytes))
            {
                throw new ArgumentException(ErrorMessages.InvalidArgument());
            }

            lock (m_awaitCommandEcho)
            {
                lock (m_channelSyncObject)
                {
                    if (m_dataMode)
                    {
                        // While online, only a five-byte hang-up of the form ATH0 CR (or atH0 CR)
                        // may be sent, and it first escapes to command mode.
                        if (bytes.Length != 5 || bytes[2] != ((byte)'H') || bytes[3] != ((byte)'0'))
                        {
                            throw new InvalidOperationException(ErrorMessages.CommandCanNotBeSentDataMode());
                        }

                        InstallCommandAssembler();
                    }

                    // Calls the base Write directly because this class's Write override refuses to
                    // send outside data mode.
                    base.Write(bytes, 0, bytes.Length);
                    m_awaitingCommandEcho = true;
                    try
                    {
                        // Wait releases only m_awaitCommandEcho, so AssembleData on the receive
                        // thread can lock it and pulse; m_channelSyncObject stays held, blocking
                        // other writers until a response arrives or the timeout elapses, in which
                        // case false is returned.
                        return Monitor.Wait(m_awaitCommandEcho, timeout);
                    }
                    finally
                    {
                        // Cleared in finally so that a line arriving after a timeout is not taken
                        // as this command's response.
                        m_awaitingCommandEcho = false;
                    }
                }
            }
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            lock (m_channelSyncObject)
            {
                if (m_dataMode == false)
                {
                    throw new InvalidOperationException(ErrorMessages.CloseWithoutOpen());
                }

                base.Write(buffer, offset, count);
                // Records when data was last sent so InstallCommandAssembler can keep the guard
                // time before +++.
                m_lastDataWriteTicks = Environment.TickCount;
            }
        }

        #region AbstractCommunicationChannel and SerialPortChannel overrides
        protected internal override void InternalOpen(object serialPort)
        {
            base.InternalOpen(serialPort);

            // A newly opened port starts in command mode with an empty line buffer.
            m_dataMode = false;
            m_lineLexer.Reset();
        }

        protected internal override void InternalClose(bool explicitClose)
        {
            // Closing while online escapes to command mode and sends ATH0 CR to hang up before the
            // port itself is closed.
            if (m_dataMode)
            {
                InstallCommandAssembler();
                var terminate = new byte[] { (byte)'A', (byte)'T', (byte)'H', (byte)'0', 13 };
                InternalWrite(terminate, 0, terminate.Length);
            }

            base.InternalClose(explicitClose);
        }

        protected internal override void OnData(object sender, CommunicationChannelDataReceivedEventArgs eventArgs)
        {
            byte[] buffer = eventArgs.Buffer;
            var offset = eventArgs.Offset;
            var count = eventArgs.Count;

            // Each assembler returns how many bytes it consumed; the mode can flip inside one
            // buffer, so the remainder goes to whichever assembler the new mode selects.
            while (count > 0)
            {
                int consumedCount = m_dataMode ? AssembleCommand(buffer, offset, count) : AssembleData(buffer, offset, count);
                offset += consumedCount;
                count -= consumedCount;
            }
        }
        #endregion
        #region Private Static Helper Methods
        private static bool IsValidCommand(byte[] command)
        {
            // Needs at least the prefix and the CR terminator; AT CR is the shortest valid
            // command.
            if (command.Length < 3)
            {
                return false;
            }

            // The prefix must be AT or at, with no mixed case, and the last byte must be CR (13).
            if ((command[0] != (byte)'A' || command[1] != (byte)'T') && (command[0] != (byte)'a' || command[1] != (byte)'t') || command[command.Length - 1] != 13)
            {
                return false;
            }

            for (int i = 2; i < (command.Length - 1); i++)
            {
                // Bytes between prefix and CR must be printable ASCII 33 to 126, so spaces are
                // rejected: AT H0 CR fails, ATH0 CR passes.
                if (command[i] <= 32 || command[i] >= 127)
                {
                    return false;
                }
            }

            return true;
        }
        #endregion
        #region Private Non Static Helper Methods
        private int AssembleCommand(byte[] buffer, int offset, int count)
        {
            var command = m_commandLexer.Write(buffer, offset, count);

            // A negative result means no NO CARRIER match yet, so the whole slice is passed on as
            // data.
            if (command < 0)
            {
                DataReceived(buffer, offset, count);
                return count;
            }

            // The result is used as an absolute index into buffer: bytes from offset up to command
            // - 11 go out as data, and command - 1 - offset bytes count as consumed. With offset 0
            // and command 30, bytes 0 to 18 are delivered and 29 consumed.
            int length = command - 11;

            if (length > offset)
            {
                DataReceived(buffer, offset, length - offset);
            }

            m_dataMode = false;
            Thread.MemoryBarrier();
            m_lineLexer.Reset();
            // Seeds the line buffer with the NO CARRIER text, so that text begins the first
            // command-mode line.
            m_lineLexer.Write(NoCarrierMatcher.NoCarrierBytes, 0, NoCarrierMatcher.NoCarrierBytes.Length);
            RaiseEvent(OnLine, ModemLineEventArgs.Offline);
            return command - 1 - offset;
        }
        private int AssembleData(byte[] buffer, int offset, int count)
        {
            var line = m_lineLexer.Write(buffer, offset, count);

            // A negative result means no complete line yet; the lexer keeps the bytes, and all of
            // them count as consumed.
            if (line < 0)
            {
                return count;
            }

            byte[] text = m_lineLexer.CommitLine();

            // Empty lines are consumed and otherwise ignored.
            if (text.Length == 0)
            {
                return line - offset;
            }

            // Lines beginning with AT or at are skipped; any other line, such as OK, is handed to
            // the waiting caller and reported through OnEcho.
            var isCommand = text.Length >= 2 && (text[0] == (byte)'A' && text[1] == (byte)'T' || text[0] == (byte)'a' && text[1] == (byte)'t');

            lock (m_awaitCommandEcho)
            {
                if (m_awaitingCommandEcho && !isCommand)
                {
                    m_lastCommandEcho = text;
                    Monitor.Pulse(m_awaitCommandEcho);
                    RaiseEvent(OnEcho, new ModemEchoEventArgs(text));
                }
            }

            // Matches CONNECT alone or CONNECT followed by a space, e.g. CONNECT 9600, for lines
            // under 255 bytes; CONNECTED does not match.
            if (text.Length >= 7 && text.Length < 255 && text[0] == (byte)'C' && text[1] == (byte)'O' && text[2] == (byte)'N' && text[3] == (byte)'N' && text[4] == (byte)'E' && text[5] == (byte)'C' && text[6] == (byte)'T')
            {
                if (text.Length == 7 || text[7] == (byte)' ')
                {
                    m_dataMode = true;
                    // Starts the guard-time clock at connect and resets the NO CARRIER matcher so
                    // state from an earlier session cannot complete a match.
                    m_lastDataWriteTicks = Environment.TickCount;
                    Thread.MemoryBarrier();
                    m_commandLexer.Reset();
                    RaiseEvent(OnLine, ModemLineEventArgs.Online);
                }
            }

            return line - offset;
        }

        /// <summary>
        /// Invokes the handler asynchronously with this channel as sender, so the receive path does
        /// not wait for it; exceptions thrown by handlers surface at EndInvoke and, like a failure
        /// to start the call, go to ForwardException.
        /// </summary>
        private void RaiseEvent<T>(EventHandler<T> handler, T eventArgs) where T : EventArgs
        {
            if (handler == null)
            {
                return;
            }

            try
            {
                AsyncCallback callback = (IAsyncResult result) =>
                {
                    try
                    {
                        handler.EndInvoke(result);
                    }
                    catch (Exception exception)
                    {
                        ForwardException(exception);
                    }
                };

                handler.BeginInvoke(this, eventArgs, callback, null);
            }
            #region ThreadPool Exhaustion Prevention
            catch (Exception exception)
            {
                ForwardException(exception);
            }
            #endregion
        }

        private void InstallCommandAssembler()
        {
            lock (m_awaitCommandEcho)
            {
                // Switches to command mode first, so the OK that answers +++ arrives through
                // AssembleData.
                m_dataMode = false;

                int escapePromptDelay = m_escapePromptDelay;

                if (escapePromptDelay > 0)
                {
                    // Waits out the rest of the guard time since the last data write: with the
                    // default 1000 ms and a write 300 ms ago, it sleeps 700 ms. A non-positive
                    // difference skips the wait.
                    int time = Environment.TickCount - m_lastDataWriteTicks;

                    if (time > 0 && time < escapePromptDelay)
                    {
                        Thread.Sleep(escapePromptDelay - time);
                    }
                }

                var escapePrompt = new byte[] { (byte)'+', (byte)'+', (byte)'+' };
                // InternalWrite is used because the Write override rejects writes once m_dataMode
                // is false.
                InternalWrite(escapePrompt, 0, escapePrompt.Length);

                try
                {
                    int lastTime = Environment.TickCount;
                    // Allows 3000 ms in total; each non-OK line wakes the loop, which waits again
                    // for the time left, measured from that line's arrival. A timeout returns
                    // without error.
                    int endTime = lastTime + 3000;
                    m_awaitingCommandEcho = true;

                    while (Monitor.Wait(m_awaitCommandEcho, Math.Max(0, endTime - lastTime)))
                    {
                        byte[] command = m_lastCommandEcho;
                        m_lastCommandEcho = null;

                        // Only a line that is exactly OK ends the wait early.
                        if (command.Length == 2 && command[0] == (byte)'O' && command[1] == (byte)'K')
                        {
                            break;
                        }

                        lastTime = Environment.TickCount;
                    }
                }
                finally
                {
                    m_awaitingCommandEcho = false;
                }
            }
        }
        #endregion
        #region Private Member Variables
        /// <summary>
        /// Monitor shared by the caller waiting for a response and the receive thread that pulses
        /// it; m_awaitingCommandEcho and m_lastCommandEcho are used under it.
        /// </summary>
        private readonly object m_awaitCommandEcho = new object();
        /// <summary>
        /// A separate object from the base class's private lock of the same name.
        /// </summary>
        private readonly object m_channelSyncObject = new object();
        private bool m_awaitingCommandEcho;
        private byte[] m_lastCommandEcho;
        private readonly ReceiveBuffer m_lineLexer = new ReceiveBuffer();
        private readonly NoCarrierMatcher m_commandLexer = new NoCarrierMatcher();
        /// <summary>
        /// True while online; OnData then routes bytes through AssembleCommand instead of the line
        /// lexer.
        /// </summary>
        private bool m_dataMode;
        /// <summary>
        /// Environment.TickCount in milliseconds at the last data write or CONNECT.
        /// </summary>
        private int m_lastDataWriteTicks;
        private int m_escapePromptDelay = 1000;
        #endregion

        private sealed partial class ReceiveBuffer
        {
            private readonly byte[] m_buffer = new byte[4096];
            private int m_tail = 0;
            private int m_head = 0;
            private int m_line = 0;
        }

        private sealed partial class NoCarrierMatcher
        {
            /// <summary>
            /// Also written into the line buffer when a NO CARRIER match ends data mode.
            /// </summary>
            internal static readonly byte[] NoCarrierBytes = new[] { (byte)'N', (byte)'O', (byte)' ', (byte)'C', (byte)'A', (byte)'R', (byte)'R', (byte)'I', (byte)'E', (byte)'R' };

            private int m_lineOffset = 0;
        }
    }
}
