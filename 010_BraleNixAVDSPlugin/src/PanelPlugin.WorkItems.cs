// The work items' other halves (PanelPlugin.cs holds their fields): each runs its job on the
// worker thread it was queued to. Written from their callers.
using System;
using System.Collections.Generic;
using System.Data;
using EvteTix.Panel.Connection.Synchronization;
using UdPluginApi;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using ZalvaRel.IoC;

sealed partial class PanelPlugin
{
    private sealed partial class FullUploadState
    {
        internal void Run(object state)
        {
            owner.ExecuteDeviceCommand(device, Array.Empty<object>());
        }
    }

    private sealed partial class StatusUpdateState
    {
        internal void Run(object state)
        {
            owner.FireUpdateUdContext(identifier, enabled);
        }
    }

    private sealed partial class UsersDownloadState
    {
        internal void Run(object state)
        {
            owner.ExecuteDbCommand(download, MessageTexts.DownloadUsersTitle(), null);
        }
    }

    private sealed partial class DownloadState
    {
        internal void Run(object state)
        {
            owner.ExecuteDbCommand(download, MessageTexts.DownloadTitle(), null);
        }
    }

    private sealed partial class SynchronizationState
    {
        internal void Run(object state)
        {
            owner.ExecuteDbCommand(synchronize, MessageTexts.SynchronizationTitle(), null);
        }
    }

    /// <summary>
    /// The synchronization report, saved into the chosen file; the state returns to Idle and the
    /// progress ends whatever happens.
    /// </summary>
    private sealed partial class SaveReportState
    {
        internal void Run(object state)
        {
            IDbConnection connection = null;
            try
            {
                connection = owner.UdContext.Resolve<IUdDbConnectionFactory>().CreateConnection();
                IList<SynchronizeReport> reports = owner.panel.SynchronizeReport(connection, owner);
                SaveXmlReportIntoAFile(filePath, MessageTexts.SynchronizationReportConstruction(), reports);
            }
            catch (Exception ex)
            {
                ((IUdProgressIndicator)owner).Warn(MessageTexts.ProgressFatalError(), ex);
                if (owner.UdFailureLog.LogOn)
                    owner.UdFailureLog.Write(String.Format("SaveReport {0}: {1}", filePath, ex));
                owner.UdLog.Log(UdLogSeverity.Error, 11994624, ex.Message);
            }
            finally
            {
                if (connection != null)
                    connection.Dispose();
                owner.SetDeviceState(UdDeviceState.Idle);
                ((IUdProgressIndicator)owner).Finish();
            }
        }
    }
}
