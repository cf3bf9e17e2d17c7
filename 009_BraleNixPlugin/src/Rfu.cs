// The remote firmware upgrade (RFU) classes the firmware upgrader (PanelFirmwareUpgrader) and the
// device class (DevicePlugin) call, which no part of the tree holds: written from their calls, with
// only the members called. The RFU driver is an outside program named by the panel model data
// (PanelModelData.GetRfuDriver) that serves the panel simulator the upgrader connects to through a
// named pipe (NamedPipeChannel, "the Luna server"); it is in no part of the tree.
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Text;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;

namespace BraleNixAPlugin.Rfu
{
    /// <summary>
    /// Runs the RFU driver program with a firmware image and hands the image it leaves back.
    /// </summary>
    internal sealed class RfuDriverHost : IDisposable
    {
        private readonly IUdFailureLog failureLog;
        private readonly HardwareClass hardwareClass;
        private readonly string driver;
        private readonly string localEndpoint = AllocateChannelName();
        private readonly string remoteEndpoint = AllocateChannelName();
        private readonly string imageFile = Path.GetTempFileName();
        private Process process;

        internal RfuDriverHost(IUdFailureLog failureLog, HardwareClass hardwareClass, string driver)
        {
            this.failureLog = failureLog;
            this.hardwareClass = hardwareClass;
            this.driver = driver;
        }

        internal static string AllocateChannelName()
        {
            return "rfu-" + Guid.NewGuid().ToString("N");
        }

        internal string GetLocalEndpoint()
        {
            return localEndpoint;
        }

        internal string GetRemoteEndpoint()
        {
            return remoteEndpoint;
        }

        /// <summary>
        /// Writes the image to a file and starts the driver (next to the plug-in) on it.
        /// </summary>
        internal void Start(Device device)
        {
            using (FileStream stream = File.Create(imageFile))
            {
                device.SerialCopyTo(stream);
            }
            var startInfo = new ProcessStartInfo(Path.Combine(Path.GetDirectoryName(typeof(RfuDriverHost).Assembly.Location), driver),
                string.Format("{0} \"{1}\" {2} {3}", (int)hardwareClass, imageFile, localEndpoint, remoteEndpoint));
            startInfo.UseShellExecute = false;
            startInfo.CreateNoWindow = true;
            process = Process.Start(startInfo);
        }

        /// <summary>
        /// Waits for the driver to end and hands each segment of the image it left (offset, length,
        /// bytes) to onData.
        /// </summary>
        internal void Complete(Action<int, int, byte[]> onData)
        {
            process.WaitForExit();
            if (process.ExitCode != 0)
            {
                throw new InvalidOperationException(string.Format("RFU driver {0} failed ({1}).", driver, process.ExitCode));
            }
            using (FileStream stream = File.OpenRead(imageFile))
            {
                foreach (var segment in Device.Load(stream, false).Segments)
                {
                    onData((int)segment.Key, segment.Value.Length, segment.Value);
                }
            }
        }

        public void Dispose()
        {
            try
            {
                if (process != null && !process.HasExited) process.Kill();
            }
            catch (InvalidOperationException exception)
            {
                if (failureLog.LogOn) failureLog.Write(exception.ToString());
            }
            process?.Dispose();
            File.Delete(imageFile);
        }
    }

    /// <summary>
    /// Registers the simulated panel with the driver for as long as it is alive: the descriptor and
    /// name are written to the driver's local endpoint, which must accept within the timeout.
    /// </summary>
    internal sealed class VirtualDeviceRegistration : IDisposable
    {
        private readonly NamedPipeClientStream pipe;

        internal VirtualDeviceRegistration(string localEndpoint, string remoteEndpoint, string descriptor, string name, int timeout)
        {
            pipe = new NamedPipeClientStream(".", localEndpoint, PipeDirection.Out);
            pipe.Connect(timeout);
            byte[] line = Encoding.ASCII.GetBytes(string.Format("{0} {1} {2}\n", name, remoteEndpoint, descriptor));
            pipe.Write(line, 0, line.Length);
            pipe.Flush();
        }

        public void Dispose()
        {
            pipe.Dispose();
        }
    }

    /// <summary>
    /// The progress of the configuration written into the simulated panel: its percentage goes to
    /// the upgrade's progress, its warnings to the user's indicator; the upgrade starts and finishes
    /// the user's indicator itself.
    /// </summary>
    internal sealed class RfuProgressIndicator : IUdProgressIndicator
    {
        private readonly IUdProgressIndicator progressIndicator;
        private readonly Action<int> reportProgress;
        private readonly IUdContext context;

        internal RfuProgressIndicator(IUdProgressIndicator progressIndicator, Action<int> reportProgress, IUdContext context)
        {
            this.progressIndicator = progressIndicator;
            this.reportProgress = reportProgress;
            this.context = context;
        }

        void IUdProgressIndicator.Progress(int percent, string message)
        {
            reportProgress(percent);
        }

        void IUdProgressIndicator.Warn(string message, Exception exception)
        {
            progressIndicator?.Warn(message, exception);
        }

        void IUdProgressIndicator.Finish()
        {
        }

        void IUdProgressIndicator.Start(string description, int completeCommandIdentifier)
        {
        }

        void IUdProgressIndicator.Cancel()
        {
            progressIndicator?.Cancel();
        }
    }
}

namespace BraleNixAPlugin.Rfu.CDC
{
    /// <summary>
    /// Reads door-controller (CDC) firmware files, as the CDC cipher has opened them.
    /// </summary>
    internal static class CDCRFULoader
    {
        /// <summary>
        /// The file's version string ("variant-major.minor..."): its leading ASCII text, up to the
        /// first NUL or non-printable byte.
        /// </summary>
        internal static string ReadVersionString(byte[] file)
        {
            int length = 0;
            while (length < file.Length && file[length] >= 32 && file[length] < 127)
            {
                length++;
            }
            return Encoding.ASCII.GetString(file, 0, length);
        }
    }
}
