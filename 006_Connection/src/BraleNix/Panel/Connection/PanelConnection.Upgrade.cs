// BraleNix's firmware upgrades, which the device class (009 DevicePlugin.Rewind) and its firmware
// upgrader (009 PanelFirmwareUpgrader) call: ZENBEZA's 038 PanelConnection has DeviceUpgrade and
// CDCUpgrade with these signatures, but their sessions (DeviceUpgradeOperation, FileUploadTask on
// UploadJob) exist nowhere. Written from the callers on the session framework the joined
// PanelConnection runs (PanelConnection.Framework.cs), as BuildRequestCommand sends its requests: the
// panel is opened for upload, then the image goes in blocks (start, blocks, end), each request
// answered before the next. The message names are the ones this file gives them; the family's
// message driver file names them (a real panel may differ).
using System;
using System.Data;
using Ace;
using UdPluginApi.Utilities;

namespace BraleNix.Panel.Connection
{
    public partial class PanelConnection
    {
        /// <summary>
        /// Upgrades the panel firmware with a protocol package.
        /// </summary>
        /// <param name="progressIndicator">The progress indicator that was created from the client.</param>
        /// <param name="imageData">The firmware package.</param>
        /// <param name="login">Panel login.</param>
        /// <param name="password">Panel credentials.</param>
        public void DeviceUpgrade(IUdProgressIndicator progressIndicator, byte[] imageData, string login, string password)
        {
            var task = new FirmwareUploadOperation(this, progressIndicator, 0, null, login, password, (report, send) => send(0, imageData.Length, imageData));
            task.Start(null);
            GC.KeepAlive(task);
        }

        /// <summary>
        /// Upgrades the firmware of a door controller (CDC) of the panel.
        /// </summary>
        /// <param name="progressIndicator">The progress indicator that was created from the client.</param>
        /// <param name="imageData">The firmware file.</param>
        /// <param name="cdcIdentifier">The CDC identifier.</param>
        /// <param name="pcb">The PCB the file is for.</param>
        /// <param name="login">Panel login.</param>
        /// <param name="password">Panel credentials.</param>
        public void CDCUpgrade(IUdProgressIndicator progressIndicator, byte[] imageData, int cdcIdentifier, string pcb, string login, string password)
        {
            var task = new FirmwareUploadOperation(this, progressIndicator, cdcIdentifier, pcb, login, password, (report, send) => send(0, imageData.Length, imageData));
            task.Start(null);
            GC.KeepAlive(task);
        }

        /// <summary>
        /// Upgrades the panel firmware with an image the caller builds once the panel is open for
        /// upload: it reports its progress and hands each part (offset, length, bytes) to send.
        /// </summary>
        public void FirmwareUpgrade(IDbConnection databaseConnection, IUdProgressIndicator progressIndicator, Action<Action<int>, Action<int, int, byte[]>> upgradeDevice, string login, string password)
        {
            var task = new FirmwareUploadOperation(this, progressIndicator, 0, null, login, password, upgradeDevice);
            task.Start(null);
            GC.KeepAlive(task);
        }
    }

    /// <summary>
    /// Sends a firmware image to the panel (target 0) or to one of its door controllers.
    /// </summary>
    internal sealed class FirmwareUploadOperation : ConnectionOperation
    {
        // The panel takes at most this many bytes in one block request (a frame carries up to 255).
        private const int BlockSize = 128;

        private readonly int target;
        private readonly string pcb;
        private readonly string login;
        private readonly string password;
        private readonly Action<Action<int>, Action<int, int, byte[]>> image;

        internal FirmwareUploadOperation(PanelConnection connection, IUdProgressIndicator progress, int target, string pcb, string login, string password, Action<Action<int>, Action<int, int, byte[]>> image) : base(connection, progress)
        {
            this.target = target;
            this.pcb = pcb;
            this.login = login;
            this.password = password;
            this.image = image;
        }

        internal override bool IsRelevant(IMessage message)
        {
            return false;
        }

        protected override void OnStarted()
        {
        }

        protected override void Prepare()
        {
            GetConnection().ConnectWithOptions(ConnectOptions.Upload, ConnectOptions.None, "FirmwareUpgrade");
        }

        protected override void Execute()
        {
            PanelConnection panel = GetConnection();
            IMessage start = panel.CreateMessage("FirmwareUpgradeStart");
            start.SetProperty("Target", 0, target);
            if (!string.IsNullOrEmpty(pcb)) start.SetProperty("Pcb", 0, pcb);
            // The user's login and code go with the start when the command carried them.
            if (!string.IsNullOrEmpty(login)) start.SetProperty("UserName", 0, login);
            if (!string.IsNullOrEmpty(password)) start.SetProperty("UserCode", 0, password);
            panel.EndSendRequest(panel.BeginSendRequest(start, null));

            image(percent => GetProgressIndicator()?.Progress(percent, null), Send);

            IMessage end = panel.CreateMessage("FirmwareUpgradeEnd");
            end.SetProperty("Target", 0, target);
            panel.EndSendRequest(panel.BeginSendRequest(end, null));
        }

        /// <summary>
        /// Sends a part of the image in blocks, each answered before the next, reporting the share
        /// of the part sent.
        /// </summary>
        private void Send(int offset, int length, byte[] data)
        {
            PanelConnection panel = GetConnection();
            for (int done = 0; done < length; done += BlockSize)
            {
                int count = Math.Min(BlockSize, length - done);
                byte[] block = new byte[count];
                Buffer.BlockCopy(data, done, block, 0, count);
                IMessage request = panel.CreateMessage("FirmwareUpgradeBlock");
                request.SetProperty("Target", 0, target);
                request.SetProperty("Offset", 0, offset + done);
                request.SetProperty("Data", 0, block);
                panel.EndSendRequest(panel.BeginSendRequest(request, null));
                GetProgressIndicator()?.Progress((done + count) * 100 / length, null);
            }
        }

        protected override void OnFinished()
        {
        }
    }
}
