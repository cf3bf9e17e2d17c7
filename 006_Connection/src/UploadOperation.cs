/*
 * Runs an upload of one configuration block to the panel. The constructor stores the data,
 * checksum, server name and package identity. The upload request only reports progress. RunUpload
 * creates an upload session, records its session id in a context object, binds that context's
 * state-change callback to the session and runs it.
 */
using Ace;
using BraleNix.Panel.Connection;
using System;
using System.Collections.Generic;
using UdPluginApi.Utilities;

internal sealed partial class UploadOperation : PanelOperation
{
    private readonly byte[] configurationData;

    private readonly int configurationChecksum;

    private readonly string serverName;

    private readonly string updatePackageId;

    private readonly string updatePackageVersion;

    internal UploadOperation(PanelConnection panel, IUdProgressIndicator progressIndicator, byte[] configurationData, int configurationChecksum, string serverName, string updatePackageId, string updatePackageVersion)
        : base(panel, progressIndicator)
    {
        this.configurationChecksum = configurationChecksum;
        this.configurationData = configurationData;
        this.serverName = serverName;
        this.updatePackageId = updatePackageId;
        this.updatePackageVersion = updatePackageVersion;
    }

    internal override KeyValuePair<string, string>? GetCredentials()
    {
        // Credentials are withheld only when both the package id and the version are blank. If
        // just one of them is blank, the pair is still returned.
        if (string.IsNullOrWhiteSpace(updatePackageId) && string.IsNullOrWhiteSpace(updatePackageVersion))
        {
            return null;
        }

        return new KeyValuePair<string, string>(updatePackageId, updatePackageVersion);
    }

    internal override bool AcceptsMessage(IMessage reply)
    {
        // This operation claims no incoming message.
        return false;
    }

    protected override void OnBegin()
    {
    }

    protected override void OnFinish()
    {
    }

    protected override void SendUploadRequest()
    {
        // No request message is sent here. Only a progress event under Upload rights is raised.
        GetPanelProxy().SendProgressEvent(PanelAccessRights.Upload, PanelAccessRights.Diagnostics, StringTable.GetString(-305083976));
    }

    protected override void RunUpload()
    {
        UploadContext context = new UploadContext { Owner = this };
        // Failures inside the session go to AbortUpload.
        UploadSession session = new UploadSession(GetPanelProxy(), configurationData, configurationChecksum, serverName, new Action<Exception>(AbortUpload));
        context.SessionId = session.GetSessionId();
        // The context starts at stage 0, and its OnStateChanged is what the session calls on each
        // state change.
        context.Stage = 0;
        StateChangeHandler handler = new StateChangeHandler(context.OnStateChanged);
        session.SetStateChangeHandler(handler);
        session.Run();
    }

    private sealed partial class UploadContext
    {
        public UploadOperation Owner;

        public int Stage;

        public int SessionId;
    }
}
