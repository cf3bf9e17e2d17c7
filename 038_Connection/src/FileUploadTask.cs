/*
 * An upload operation that carries file bytes and project details, authenticates with upload and
 * diagnostics permissions, and hands the bytes to an UploadJob. RunUpload keeps the task, the
 * job's session id and a step counter in an UploadState, whose OnEvent receives the job's panel
 * events.
 */
using System.Collections.Generic;
using ZENBEZA.Panel.Connection;

internal sealed partial class FileUploadTask : ProtocolOperation
{
    private readonly byte[] fileContents;
    private readonly int projectCode;
    private readonly string projectName;
    private readonly string projectVersion;
    private readonly string lastUpdatedBy;
    internal FileUploadTask(PanelConnection panelContext, UdPluginApi.Utilities.IUdProgressIndicator progressIndicator, byte[] fileContents, int projectCode, string projectName, string version, string lastUpdatedBy)
        : base(panelContext, progressIndicator)
    {
        this.projectCode = projectCode;
        this.fileContents = fileContents;
        this.projectName = projectName;
        this.projectVersion = version;
        this.lastUpdatedBy = lastUpdatedBy;
    }
    internal override KeyValuePair<string, string>? GetHeader()
    {
        // A header is offered only when both the version and the author text are non-blank;
        // otherwise none is given.
        if (string.IsNullOrWhiteSpace(this.projectVersion) || string.IsNullOrWhiteSpace(this.lastUpdatedBy))
        {
            return null;
        }
        return new KeyValuePair<string, string>(this.projectVersion, this.lastUpdatedBy);
    }
    /// <summary>
    /// No acknowledgement ever makes this operation skip.
    /// </summary>
    internal override bool ShouldSkip(Ace.IMessage ack)
    {
        return false;
    }
    protected override void OnStarted()
    {
    }
    protected override void OnCanceling()
    {
    }
    protected override void ReportStatus()
    {
        this.GetContext().ConnectAndAuthenticate(PanelPermissions.Upload, PanelPermissions.Diagnostics, "Unable to write all data to the streaming media.");
    }
    protected override void RunUpload()
    {
        UploadState state = new UploadState();
        state.owner = this;
        // The task's Fail method becomes the job's failure callback.
        UploadJob job = new UploadJob(this.GetContext(), this.fileContents, this.projectCode, this.projectName, this.Fail);
        state.sessionId = job.GetSessionId();
        state.step = 0;
        PanelEventHandler handler = new PanelEventHandler(state.OnEvent);
        // The handler is attached before Send, so events raised by the send reach the state
        // object.
        job.SetHandler(handler);
        job.Send();
    }
    private sealed partial class UploadState
    {
        /// <summary>
        /// Mutable state shared with OnEvent; step starts at 0.
        /// </summary>
        public FileUploadTask owner;
        public int step;
        public int sessionId;
        public UploadState()
        {
        }
    }
}
