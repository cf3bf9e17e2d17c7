// The bases of BraleNix's DGP data session (PanelDataSync) and configuration upload (UploadOperation),
// which no family holds: written from their callers on the connection's job framework
// (PanelConnection.Framework.cs's ConnectionOperation). The upload's messages are named only by the
// family's missing message driver file: they are named here as the firmware upload names its own
// (PanelConnection.Upgrade.cs: a start, the data in blocks, an end), and a real panel may differ.
using System;
using System.Collections.Generic;
using System.Data;
using Ace;
using Ace.Ats;
using BraleNix.Panel.Connection;
using UdPluginApi.Utilities;

/// <summary>
/// What the panel grants the connection, for the operations that check before they run.
/// </summary>
internal sealed class PanelCapabilityInfo
{
    internal PanelCapabilityInfo(int protocol, string model)
    {
        Protocol = protocol;
        Model = model;
    }

    internal int Protocol { get; }

    internal string Model { get; }
}

/// <summary>
/// A session with one DGP behind the panel that saves its records into the database or loads them
/// from it (PanelDataSync): each request goes to the DGP and its reply comes back; an error is
/// handed to the session's error handler.
/// </summary>
internal abstract class DeviceSessionBase
{
    private readonly Action<Exception> onError;
    private readonly IDbConnection connection;
    private readonly int panelId;
    private readonly PanelConnection panelConnection;
    private readonly AtsDgpDevice device;
    private readonly IMessage message;

    protected DeviceSessionBase(Action<Exception> onError, IDbConnection connection, int panelId, PanelConnection panelConnection, AtsDgpDevice device, IMessage message)
    {
        this.onError = onError;
        this.connection = connection;
        this.panelId = panelId;
        this.panelConnection = panelConnection;
        this.device = device;
        this.message = message;
    }

    /// <summary>
    /// The kind of DGP the session is for (the DGP's type number).
    /// </summary>
    internal abstract int GetDgpType();

    protected internal abstract void SaveAllRecords(IPanelCapabilities capabilities);

    protected internal abstract void LoadAll(IPanelCapabilities capabilities);

    /// <summary>
    /// The messages of the link's driver.
    /// </summary>
    protected static IMessageFactory CreateMessageFactory() => MessageFactories.Create();

    protected IDbConnection GetConnection() => connection;

    protected int GetPanelId() => panelId;

    /// <summary>
    /// The message the session was opened with (the DGP's identification).
    /// </summary>
    protected IMessage GetMessage() => message;

    /// <summary>
    /// Sends the request to the DGP and returns its reply.
    /// </summary>
    protected IMessage SendToDevice(IMessage request) => panelConnection.ExecuteDgpMessage(device, request);

    /// <summary>
    /// Reads the DGP's records into the database; false when it failed (the error handler got it).
    /// </summary>
    internal bool Save(IPanelCapabilities capabilities) => Run(() => SaveAllRecords(capabilities));

    /// <summary>
    /// Writes the database's records to the DGP.
    /// </summary>
    internal bool Load(IPanelCapabilities capabilities) => Run(() => LoadAll(capabilities));

    private bool Run(Action action)
    {
        try
        {
            action();
            return true;
        }
        catch (Exception ex)
        {
            onError?.Invoke(ex);
            return false;
        }
    }
}

/// <summary>
/// An operation on the connection as BraleNix's upload writes it: it asks for its access
/// (SendUploadRequest), runs (RunUpload) and may carry the update package's credentials.
/// </summary>
internal abstract class PanelOperation : ConnectionOperation
{
    private Exception aborted;

    protected PanelOperation(PanelConnection panel, IUdProgressIndicator progressIndicator) : base(panel, progressIndicator)
    {
    }

    internal abstract KeyValuePair<string, string>? GetCredentials();

    internal abstract bool AcceptsMessage(IMessage reply);

    protected abstract void OnBegin();

    protected abstract void OnFinish();

    protected abstract void SendUploadRequest();

    protected abstract void RunUpload();

    protected PanelConnection GetPanelProxy() => GetConnection();

    /// <summary>
    /// Ends the upload with the error: it is reported and thrown when the upload returns.
    /// </summary>
    protected void AbortUpload(Exception error)
    {
        aborted = error;
        ReportFault(error);
    }

    internal override bool IsRelevant(IMessage message) => AcceptsMessage(message);

    protected override void OnStarted() => OnBegin();

    protected override void Prepare() => SendUploadRequest();

    protected override void Execute()
    {
        RunUpload();
        if (aborted != null)
        {
            throw aborted;
        }
    }

    protected override void OnFinished() => OnFinish();
}

/// <summary>
/// The upload of a configuration to the panel: a start with its checksum and server, the data in
/// blocks, an end; each stage is told to the state handler (1 started, 2 sending, 3 done).
/// </summary>
internal sealed class UploadSession
{
    private const int BlockSize = 128;
    private static int lastSessionId;

    private readonly PanelConnection panel;
    private readonly byte[] data;
    private readonly int checksum;
    private readonly string serverName;
    private readonly Action<Exception> abort;
    private readonly int sessionId = System.Threading.Interlocked.Increment(ref lastSessionId);
    private StateChangeHandler stateChanged;

    internal UploadSession(PanelConnection panel, byte[] data, int checksum, string serverName, Action<Exception> abort)
    {
        this.panel = panel;
        this.data = data ?? new byte[0];
        this.checksum = checksum;
        this.serverName = serverName;
        this.abort = abort;
    }

    internal int GetSessionId() => sessionId;

    internal void SetStateChangeHandler(StateChangeHandler handler) => stateChanged = handler;

    internal void Run()
    {
        try
        {
            IMessage start = panel.CreateMessage("ConfigurationUploadStart");
            start.SetProperty("Checksum", 0, checksum);
            if (!string.IsNullOrEmpty(serverName)) start.SetProperty("ServerName", 0, serverName);
            panel.EndSendRequest(panel.BeginSendRequest(start, null));
            Raise(1, null);

            for (int done = 0; done < data.Length; done += BlockSize)
            {
                int count = Math.Min(BlockSize, data.Length - done);
                byte[] block = new byte[count];
                Buffer.BlockCopy(data, done, block, 0, count);
                IMessage request = panel.CreateMessage("ConfigurationUploadBlock");
                request.SetProperty("Offset", 0, done);
                request.SetProperty("Data", 0, block);
                panel.EndSendRequest(panel.BeginSendRequest(request, null));
                Raise(2, null);
            }

            panel.EndSendRequest(panel.BeginSendRequest(panel.CreateMessage("ConfigurationUploadEnd"), null));
            Raise(3, null);
        }
        catch (Exception ex)
        {
            Raise(0, ex);
            abort(ex);
        }
    }

    private void Raise(int stage, Exception error)
    {
        stateChanged?.Invoke(this, new StateChangedArgs(sessionId, stage, error));
    }
}

internal sealed partial class UploadOperation
{
    private sealed partial class UploadContext
    {
        /// <summary>
        /// The session's stage: kept, and its share of the upload reported.
        /// </summary>
        public void OnStateChanged(object sender, StateChangedArgs e)
        {
            if (e.SessionId != SessionId || e.Error != null)
            {
                return;
            }

            Stage = e.Stage;
            Owner.GetProgressIndicator()?.Progress(Stage * 100 / 3, null);
        }
    }
}
