// The rest of PanelConnection's nested helpers and of the classes it names that no part holds, written from
// PanelConnection's calls: the log callback, the delayed reconnect, the login code the controllers' sessions read
// their licence from, the supported-version list, and the upload job FileUploadTask runs.
using System;
using System.Collections.Generic;
using ZENBEZA.Panel.Connection;

namespace ZENBEZA.Panel.Connection
{
    public partial class PanelConnection
    {
        /// <summary>
        /// The code of the host's login, which the controllers' polling sessions read their licence
        /// from.
        /// </summary>
        internal string GetDevicePassword(Action<Exception> warn)
        {
            return this.events.GetLoginCredentials(warn).Value;
        }

        /// <summary>
        /// A message as the family's message factory stored it (IMessageFactory.StoreMessage), for
        /// ExecuteMessage: the device's scheduled command keeps its message so.
        /// </summary>
        public Ace.IMessage LoadMessage(byte[] stored)
        {
            return this.messageFactory.LoadMessage(new System.IO.MemoryStream(stored));
        }

        private sealed partial class ConnectionContext
        {
            /// <summary>
            /// The connection's log lines go to the host's application log.
            /// </summary>
            public void WriteLog(string format, params object[] args)
            {
                this.connectionEvents.AppLogInfo(string.Format(format, args));
            }
        }

        private sealed partial class ReconnectContext
        {
            /// <summary>
            /// Queued by QueueDelayedOperation: a reconnect logs off and renegotiates the session,
            /// otherwise the link is dropped.
            /// </summary>
            public void Run(object state)
            {
                if (this.reconnect)
                {
                    this.target.ResetConnection();
                }
                else
                {
                    this.target.DropConnection();
                }
            }
        }
    }
}

/// <summary>
/// The panel firmware versions this plug-in supports (IsSupported125x): PanelPollingSession's list
/// of the currently supported versions.
/// </summary>
internal static class PanelVersionCatalog
{
    internal static IEnumerable<string> GetSupportedValues()
    {
        return PanelPollingSession.SupportedModelNames();
    }
}

/// <summary>
/// The project-file upload FileUploadTask runs (CDCUpgrade): the file goes to the controller the
/// project code names (FirmwareTransfer), its progress to the task's handler; a failure fails the
/// task.
/// </summary>
internal sealed class UploadJob
{
    private readonly PanelConnection connection;
    private readonly byte[] data;
    private readonly int projectCode;
    private readonly string projectName;
    private readonly Action<Exception> fail;
    private PanelEventHandler handler;

    internal UploadJob(PanelConnection connection, byte[] data, int projectCode, string projectName, Action<Exception> fail)
    {
        this.connection = connection;
        this.data = data;
        this.projectCode = projectCode;
        this.projectName = projectName;
        this.fail = fail;
    }

    internal int GetSessionId()
    {
        return this.projectCode;
    }

    internal void SetHandler(PanelEventHandler handler)
    {
        this.handler = handler;
    }

    internal void Send()
    {
        try
        {
            FirmwareTransfer.Send(this.connection, this.projectCode, this.projectName, null, this.data, percent => this.handler?.Invoke(this, new ProgressEventArgs(percent, null)));
        }
        catch (Exception exception)
        {
            this.fail(exception);
        }
    }
}

internal sealed partial class FileUploadTask
{
    private sealed partial class UploadState
    {
        /// <summary>
        /// The job's progress: each step goes to the progress indicator.
        /// </summary>
        public void OnEvent(object sender, ProgressEventArgs e)
        {
            this.step++;
            this.owner.GetProgressIndicator()?.Progress(e.Index, e.Message);
        }
    }
}
