using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using UdPluginApi.Utilities;

namespace ZalvaRel.Tools
{
    /// <summary>
    /// Provides access to the XZ-Embedded decoder and encoder.
    /// </summary>
    /// <remarks>
    /// The XZ-Embedded decoder/encoder is bundled with the plug-in. The decoder/encoder is accessed via the
    /// <strong>XzDecoder.exe</strong> file. The class passes all necessary configurations to the
    /// decoder/encoder.<br />
    /// This class is an integral part of the ZalvaRel.
    /// </remarks>
    public sealed partial class UdXz
    {
        #region Private Fields

        private readonly IUdFailureLog failureLog;
        private readonly Process process;
        private readonly StringBuilder errorData;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes the <see cref="UdXz"/> class.
        /// </summary>
        /// <param name="failureLog">The failure log to be used for logging failures. <b>Must not</b> be
        /// <see langword="null"/>.</param>
        /// <param name="arguments">Arguments to be passed to the underlying program or <see langword="null"/> for none.</param>
        /// <summary>
        /// Initializes the <see cref="UdXz"/> class with no arguments (the program's default, compressing).
        /// </summary>
        public UdXz(IUdFailureLog failureLog) : this(failureLog, null)
        {
        }

        public UdXz(IUdFailureLog failureLog, string arguments)
        {
            this.failureLog = failureLog;
            process = new Process();
            ProcessStartInfo startInfo = process.StartInfo;
            // EscapedCodeBase turns into a local path even when it contains characters escaped in
            // the URI, so the tool is found next to the assembly file.
            string assemblyFile = new Uri(typeof(UdXz).Assembly.EscapedCodeBase).LocalPath;
            string assemblyPath = Path.GetDirectoryName(assemblyFile);
            startInfo.FileName = Path.Combine(assemblyPath, "XzDecoder.exe");
            startInfo.Arguments = arguments ?? "";
            // UseShellExecute must be false for the stream redirection below to be allowed.
            startInfo.UseShellExecute = false;
            startInfo.ErrorDialog = false;
            startInfo.RedirectStandardInput = true;
            startInfo.RedirectStandardOutput = true;
            startInfo.RedirectStandardError = true;
            startInfo.CreateNoWindow = true;
            // The handler is attached before Start, so stderr lines are collected from the first
            // line onward.
            process.ErrorDataReceived += processOnErrorDataReceived;
            errorData = new StringBuilder();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the error received from the underlying program. Resetting this property reinitializes it to
        /// an empty string.
        /// </summary>
        public string ErrorData
        {
            get
            {
                lock (errorData)
                {
                    return errorData.ToString();
                }
            }
            set
            {
                lock (errorData)
                {
                    // The StringBuilder is cleared in place rather than replaced, because it is
                    // also the lock object shared with the event handler.
                    errorData.Remove(0, errorData.Length);
                    if (!string.IsNullOrEmpty(value)) errorData.Append(value);
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Executes the encoder/decoder.
        /// </summary>
        /// <param name="input">A reference to the input stream. <b>Must not</b> be <see langword="null"/>.</param>
        /// <param name="output">A reference to the output stream. <b>Must not</b> be <see langword="null"/>.</param>
        /// <returns>The exit code.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="input"/> is <see langword="null"/>. Or
        /// <paramref name="output"/> is <see langword="null"/>.</exception>
        /// <exception cref="System.IO.IOException">Any I/O error occurred or the underlying program failed to
        /// execute.</exception>
        /// <exception cref="ObjectDisposedException">Either the input or the output stream has been disposed.</exception>
        /// <exception cref="InvalidOperationException">Either the input or the output stream is not readable or
        /// writable.</exception>
        public int Execute(Stream input, Stream output)
        {
            if (input == null) throw new ArgumentNullException("input");
            if (output == null) throw new ArgumentNullException("output");
            StreamPump inputPipe = new StreamPump(failureLog, this);
            StreamPump outputPipe = new StreamPump(failureLog, this);
            // A missing executable makes Start throw, and callers catch that to fall back to GZip.
            process.Start();
            // Stderr is read asynchronously so the child process cannot block on a full error pipe
            // while the pumps handle stdin and stdout.
            process.BeginErrorReadLine();
            ThreadPool.QueueUserWorkItem(inputPipe.PumpInput, input);
            ThreadPool.QueueUserWorkItem(outputPipe.PumpOutput, output);
            while (!process.WaitForExit(1000)) ;
            int tick = Environment.TickCount;
            int sleep = 100;
            // The output pump gets about 5 seconds to drain what remains of stdout after the
            // process exits, checked every 100 ms. After that the exit code is returned whether or
            // not the pump has finished. TickCount subtraction stays correct across wrap-around.
            while (!outputPipe.WaitForEnd(sleep))
            {
                if (Environment.TickCount - tick >= 5000) break;
            }
            int exitCode = process.ExitCode;
            process.Close();
            return exitCode;
        }

        #endregion

        #region Methods (Auxiliary)

        private void processOnErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            processOnErrorDataReceived(e.Data);
        }

        private void processOnErrorDataReceived(string data)
        {
            lock (errorData)
            {
                // The lock is needed because the handler runs on a thread-pool thread while
                // ErrorData may be read from the caller's thread. A null e.Data at end of stream
                // appends nothing.
                errorData.Append(data);
            }
        }

        #endregion

        #region Sub-Classes

        private sealed partial class StreamPump
        {
            #region Private Fields

            private readonly IUdFailureLog failureLog;
            private readonly UdXz xz;
            private readonly object gate;
            private bool failed;

            #endregion

            #region Constructors

            internal StreamPump(IUdFailureLog failureLog, UdXz xz)
            {
                this.failureLog = failureLog;
                this.xz = xz;
                gate = new object();
                failed = false;
            }

            #endregion
        }

        #endregion
    }
}
