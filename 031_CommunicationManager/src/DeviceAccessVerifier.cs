internal sealed partial class DeviceAccessVerifier : IDeviceAccessVerifier {
    private readonly ActivityLog ErrorLog;
    private readonly UdPluginApi.Utilities.IUdFailureLog ufLog;
    private readonly RalroLin.Api.ILog ServiceLog;
    private readonly ClientRegistry ConfigService;
    private readonly ConnectionReleaser DC;
    private readonly DeviceHandleRegistry Channel;
    private readonly DeviceEventDispatcher Logger;
    private readonly IDeviceVerificationHandler UtmProtocol;
    private readonly IDeviceStateNotifier PingClient;
    private readonly DeviceFactory TransactionService;
    internal DeviceAccessVerifier(ActivityLog errorLog, UdPluginApi.Utilities.IUdFailureLog ufLog, RalroLin.Api.ILog serviceLog, ClientRegistry configService, ConnectionReleaser dc, DeviceHandleRegistry channel, DeviceEventDispatcher logger, IDeviceVerificationHandler utmProtocol, IDeviceStateNotifier pingClient, DeviceFactory transactionService) {
        ErrorLog = errorLog;
        this.ufLog = ufLog;
        ServiceLog = serviceLog;
        ConfigService = configService;
        DC = dc;
        Channel = channel;
        Logger = logger;
        UtmProtocol = utmProtocol;
        PingClient = pingClient;
        TransactionService = transactionService;
    }
    bool IDeviceAccessVerifier.VerifyAccess(int clientId, RalroLin.Contract.CommunicationManager.ServiceDeviceInfo requestInfo, UdPluginApi.UdAccVerificationAction finalAction) {
        bool result = false;
        try {
            ErrorLog.LogEvent(LogCategory.Request, StringLookup.GetString(282919118), new object[] { clientId, requestInfo.DeviceIdentifier, requestInfo.ConnectionString, finalAction.ToString() });
            if (requestInfo.ConnectionString != null) {
                result = ConnectDevice(clientId, requestInfo, finalAction);
            }
        } catch (System.Exception e) {
            if (ufLog.LogOn)
                ufLog.Write(string.Format(StringLookup.GetString(282918994), clientId, requestInfo, finalAction, e));
            ErrorLog.LogException(e, CommunicationManager.Properties.Resources.ConnectDeviceFailed + " Message: " + e.Message);
        }
        return result;
    }
    bool ConnectDevice(int clientId, RalroLin.Contract.CommunicationManager.ServiceDeviceInfo requestInfo, UdPluginApi.UdAccVerificationAction finalAction) {
        VerificationContext context = new VerificationContext();
        context.owner = this;
        context.clientId = clientId;
        context.deviceInfo = requestInfo;
        context.action = finalAction;
        if (!ConfigService.IsRegistered(clientId)) {
            throw new System.Exception(CommunicationManager.Properties.Resources.ExceptionClientIsNotRegistered);
        }
        if (finalAction == UdPluginApi.UdAccVerificationAction.Cancel) {
            LogExtensions.LogInfoObjectFormat(ServiceLog, 393472, requestInfo.DeviceIdentifier, CommunicationManager.Properties.Resources.ConnectToPanelCancelled, System.Array.Empty<object>());
            DC.ReportProgress(requestInfo.DeviceIdentifier);
            return false;
        }
        if (!Channel.TryGetDevice(requestInfo.DeviceIdentifier, out context.session)) {
            context.session = TransactionService.NewConnectedDevice(requestInfo.DeviceIdentifier);
        }
        if (context.session.IsEnabled()) {
            LogExtensions.LogInfoObjectFormat(ServiceLog, 38994176, requestInfo.DeviceIdentifier, StringLookup.GetString(282919297), System.Array.Empty<object>());
            return false;
        }
        context.session.SetEnabled(true);
        if (context.session.GetDeviceEvents() != null) {
            return ConnectDevice(clientId, requestInfo, finalAction, context.session);
        }
        ZalvaRel.Utilities.FireAndForget(ufLog, StringLookup.GetString(282919344), new System.Threading.WaitCallback(context.Run), null);
        return true;
    }
    bool ConnectNewDevice(int clientId, RalroLin.Contract.CommunicationManager.ServiceDeviceInfo requestInfo, UdPluginApi.UdAccVerificationAction finalAction, ConnectionHandle connectedDevice) {
        try {
            TransactionService.CloseTransferDataChannel(connectedDevice);
            connectedDevice.SetName(requestInfo.ChannelType);
        } catch (System.Exception ex) {
            connectedDevice.SetEnabled(false);
            if (ex is System.TimeoutException) {
                LogExtensions.LogErrorFormat(ServiceLog, 12125972, CommunicationManager.Properties.Resources.ErrorEncryptionKey, System.Array.Empty<object>());
            } else {
                ErrorLog.LogException(ex, CommunicationManager.Properties.Resources.ConnectDeviceFailed + " Message: " + ex.Message);
            }
            return false;
        }
        var sw = System.Diagnostics.Stopwatch.StartNew();
        UdPluginApi.Plugin.IUdDeviceEvents deviceEvents = connectedDevice.GetDeviceEvents();
        sw.Stop();
        Logger.BindEvents(deviceEvents);
        if (deviceEvents.DeviceState == UdPluginApi.UdDeviceState.None) {
            deviceEvents.ConnectionStateChanged();
        }
        if ((deviceEvents.DeviceState == UdPluginApi.UdDeviceState.Offline) && (finalAction == UdPluginApi.UdAccVerificationAction.Break)) {
            TransactionService.AddDevice(connectedDevice);
            connectedDevice.SetEnabled(false);
            return false;
        }
        if ((deviceEvents.DeviceState == UdPluginApi.UdDeviceState.Offline) && (finalAction == UdPluginApi.UdAccVerificationAction.AccountCodeToPanelSync)) {
            ConnectionHandle connectedDevice2;
            if (Channel.TryGetDevice(requestInfo.DeviceIdentifier, out connectedDevice2))
                UtmProtocol.HandleDiscovery(clientId, requestInfo, connectedDevice2.GetDeviceEvents(), finalAction);
            else
                UtmProtocol.HandleDiscovery(clientId, requestInfo, null, finalAction);
            TransactionService.AddDevice(connectedDevice);
            connectedDevice.SetEnabled(false);
            return false;
        }
        return ConnectDevice(clientId, requestInfo, finalAction, connectedDevice);
    }
    bool ConnectDevice(int clientId, RalroLin.Contract.CommunicationManager.ServiceDeviceInfo requestInfo, UdPluginApi.UdAccVerificationAction finalAction, ConnectionHandle connectedDevice) {
        connectedDevice.SetAddress(requestInfo.ConnectionString);
        try {
            ConnectionHandle device;
            if (Channel.TryGetDevice(requestInfo.DeviceIdentifier, out device))
                UtmProtocol.HandleDiscovery(clientId, requestInfo, device.GetDeviceEvents(), finalAction);
            else
                UtmProtocol.HandleDiscovery(clientId, requestInfo, null, finalAction);
            PingClient.ApplySelection(requestInfo.DeviceIdentifier);
        } catch (System.Exception e) {
            if (ufLog.LogOn)
                ufLog.Write(string.Format(StringLookup.GetString(282919328), clientId, requestInfo, finalAction, e));
            DC.ReportProgress(requestInfo.DeviceIdentifier);
        }
        ConnectionHandle connectedDevice2;
        if (Channel.TryGetDevice(requestInfo.DeviceIdentifier, out connectedDevice2)) {
            if (finalAction == UdPluginApi.UdAccVerificationAction.None)
                connectedDevice2.GetDeviceEvents()?.AdjustPanelCode();
            if (connectedDevice2.GetDeviceEvents() != null) {
                connectedDevice.SetEnabled(false);
                return (connectedDevice2.GetDeviceEvents().DeviceState == UdPluginApi.UdDeviceState.Synchronizing);
            }
        }
        connectedDevice.SetEnabled(false);
        return false;
    }
    private sealed partial class VerificationContext {
        public DeviceAccessVerifier owner;
        public int clientId;
        public RalroLin.Contract.CommunicationManager.ServiceDeviceInfo deviceInfo;
        public UdPluginApi.UdAccVerificationAction action;
        public ConnectionHandle session;
        public VerificationContext() {
        }
    }
}
#if OBFUSCATOR_RUNTIME // obfuscator runtime: its block function is not in the tree and nothing in the product uses it
internal sealed partial class KeyStreamDeriveBytes : System.Security.Cryptography.DeriveBytes {
    byte[] password;
    byte[] salt;
    int iterations;
    readonly byte[] block;
    readonly HmacComputer hmac = new HmacComputer();
    public KeyStreamDeriveBytes(byte[] password, byte[] salt, int iterations) {
        if (password == null)
            throw new System.ArgumentNullException("password");
        if (salt == null)
            throw new System.ArgumentNullException("salt");
        if (iterations < 1)
            throw new System.ArgumentException("Iterations must be positive.");
        this.password = ((byte[])(password.Clone()));
        this.salt = ((byte[])(salt.Clone()));
        this.iterations = iterations;
        block = new byte[hmac.HashSize()];
    }
    public override byte[] GetBytes(int count) {
        int numBytesRead = hmac.HashSize();
        int numWholeBlocksInBytes = ((count + numBytesRead) - 1) / numBytesRead;
        byte[] buffer = new byte[numWholeBlocksInBytes * numBytesRead];
        int startIndex = 0;

        hmac.Initialize(password);
        byte[] index = new byte[4];
        for (int i = 1; i <= numWholeBlocksInBytes; i++) {
            for (int x = 3; x >= 0 && ++index[x] == 0; x--) { }
            ComputeBlock(salt, iterations, index, buffer, startIndex);
            startIndex += numBytesRead;
        }
        // Truncate to the exact number of key bytes requested
        if (count < buffer.Length) {
            byte[] keys = new byte[count];
            System.Buffer.BlockCopy(buffer, 0, keys, 0, count);
            buffer = keys;
        }
        return buffer;
    }

    public override void Reset() {
        throw new System.NotSupportedException();
    }
}
#endif
