/*
 * Shuts the service down by releasing every registered client and its devices, then ending the
 * application session. Refresh starts the device cache, logs the request and walks the client
 * registry. For each device a client can access, it cancels any running process, reports progress,
 * drops the device from the handle registry and sends device info for it. Each client's access
 * list is then cleared and the session is written back to the registry.
 */
using System;
using RalroLin.Api;
using UdPluginApi.Utilities;

internal sealed class ClientShutdownJob : IJob {
    private readonly IApplicationSession applicationSession;
    private readonly IUdFailureLog failureLog;
    private readonly ClientRegistry clientRegistry;
    private readonly DeviceHandleRegistry deviceRegistry;
    private readonly ConnectionReleaser connectionReleaser;
    private readonly DeviceInfoSender deviceRemover;
    private readonly DeviceCache deviceCache;
    private readonly ActivityLog activityLog;

    internal ClientShutdownJob (DeviceCache deviceCache, ActivityLog activityLog, IApplicationSession applicationSession, IUdFailureLog failureLog, ClientRegistry clientRegistry, DeviceHandleRegistry deviceRegistry, ConnectionReleaser connectionReleaser, DeviceInfoSender deviceRemover) {
        this.deviceCache = deviceCache;
        this.activityLog = activityLog;
        this.applicationSession = applicationSession;
        this.failureLog = failureLog;
        this.clientRegistry = clientRegistry;
        this.deviceRegistry = deviceRegistry;
        this.connectionReleaser = connectionReleaser;
        this.deviceRemover = deviceRemover;
    }

    void IJob.Refresh () {
        // Any exception is logged rather than rethrown. A failure releasing one device is logged
        // and the remaining devices and clients are still released.
        try {
            // Runs before any release, so the cache is started before devices are released. If
            // this step or the client loop throws, End is skipped and the session is not ended.
            deviceCache.Start ();
            activityLog.LogEvent (LogCategory.Request, StringLookup.GetString (282920760));
            ReleaseAllClients ();
            applicationSession.End ();
        } catch ( Exception e ) {
            if ( failureLog.LogOn ) {
                failureLog.Write (string.Format (StringLookup.GetString (282920797), e));
            }
            activityLog.LogException (e, StringLookup.GetString (282920814));
        }
    }

    private void ReleaseAllClients () {
        foreach ( IClientSession client in clientRegistry.GetClients () ) {
            ReleaseClient (client.ClientId ());
        }
    }

    private void ReleaseClient (int clientId) {
        // Looks the session up again by id, so a client that has left the registry since
        // enumeration is skipped.
        if ( clientRegistry.TryGetClient (clientId, out IClientSession session) ) {
            foreach ( int deviceId in session.GetAccess ().GetDeviceIds () ) {
                try {
                    ReleaseDevice (deviceId);
                } catch ( Exception e ) {
                    LogReleaseFailure (e);
                }
            }
            // Clearing after the loop empties the access list even when some devices failed to
            // release. ReplaceClient then stores the emptied session under the same id.
            session.GetAccess ().Clear ();
            clientRegistry.ReplaceClient (clientId, session);
        }
    }

    private void LogReleaseFailure (Exception e) {
        if ( failureLog.LogOn ) {
            failureLog.Write (string.Format (StringLookup.GetString (282920797), e));
        }
        activityLog.LogException (e, StringLookup.GetString (282920814));
    }

    private void ReleaseDevice (int deviceId) {
        if ( deviceRegistry.TryGetDevice (deviceId, out ConnectionHandle device) ) {
            if ( device.IsRunning () ) ((IUdProcess)device.GetProcess ()).Cancel ();
            connectionReleaser.ReportProgress (deviceId);
            // The handle is fetched again after cancelling and reporting, and removal passes that
            // current handle rather than the one read first.
            if ( deviceRegistry.TryGetDevice (deviceId, out ConnectionHandle current) ) {
                deviceRegistry.RemoveDevice (deviceId, current);
            }
            deviceRemover.SendDeviceInfo (deviceId);
        }
    }
}
