using System;
using System.IO;
using System.Threading;

namespace ZalvaRel.Tools
{
    public sealed partial class UdXz
    {
        /// <summary>
        /// Copies one stream into the program's standard input, or the program's standard output
        /// into one stream, on a thread-pool thread.
        /// </summary>
        private sealed partial class StreamPump
        {
            private bool ended;

            /// <summary>
            /// Writes the input stream to the program and closes its standard input, so the program
            /// sees the end of its data.
            /// </summary>
            internal void PumpInput(object state)
            {
                try
                {
                    Stream standardInput = xz.process.StandardInput.BaseStream;
                    ((Stream)state).CopyTo(standardInput);
                    standardInput.Close();
                }
                catch (Exception ex)
                {
                    Fail(ex);
                }
                finally
                {
                    End();
                }
            }

            /// <summary>
            /// Reads the program's standard output into the output stream until it ends.
            /// </summary>
            internal void PumpOutput(object state)
            {
                try
                {
                    xz.process.StandardOutput.BaseStream.CopyTo((Stream)state);
                }
                catch (Exception ex)
                {
                    Fail(ex);
                }
                finally
                {
                    End();
                }
            }

            /// <summary>
            /// Waits up to the given milliseconds; true once the copying has ended.
            /// </summary>
            internal bool WaitForEnd(int milliseconds)
            {
                lock (gate)
                {
                    if (!ended)
                    {
                        Monitor.Wait(gate, milliseconds);
                    }
                    return ended;
                }
            }

            private void Fail(Exception ex)
            {
                failed = true;
                if (failureLog.LogOn)
                {
                    failureLog.Write(string.Format("UdXz: copying the program's data failed: {0}", ex));
                }
            }

            private void End()
            {
                lock (gate)
                {
                    ended = true;
                    Monitor.PulseAll(gate);
                }
            }
        }
    }
}
