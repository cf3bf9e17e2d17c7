internal sealed partial class StateChangeHandler : IStateChangeHandler {
    private readonly ActivityLog ErrorLog;
    private readonly UdPluginApi.Utilities.IUdFailureLog ufLog;
    private readonly RalroLin.Api.ILog ServiceLog;
    private readonly DeviceHandleRegistry Channel;
    internal StateChangeHandler(ActivityLog errorLog, UdPluginApi.Utilities.IUdFailureLog ufLog, RalroLin.Api.ILog serviceLog, DeviceHandleRegistry channel) {
        ErrorLog = errorLog;
        this.ufLog = ufLog;
        ServiceLog = serviceLog;
        Channel = channel;
    }
    void IStateChangeHandler.RequestDeviceFlags(int clientId, int deviceId, int queueIndex) {
        StateChangeContext context = new StateChangeContext();
        context.state = queueIndex;
        context.owner = this;
        try {
            ErrorLog.LogEvent(LogCategory.Request, StringLookup.GetString(282932656), new object[] { clientId, deviceId, context.state });
            if (Channel.TryGetDevice(deviceId, out context.device) && (context.device.GetDeviceEvents().DeviceState == UdPluginApi.UdDeviceState.Online)) {
                System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(context.Run));
            }
        } catch (System.Exception e) {
            if (ufLog.LogOn)
                ufLog.Write(string.Format(StringLookup.GetString(282932705), clientId, deviceId, context.state, e));
            ErrorLog.LogException(e, StringLookup.GetString(282932561));
        }
    }
    private sealed partial class StateChangeContext {
        public int state;
        public StateChangeHandler owner;
        public ConnectionHandle device;
        public StateChangeContext() {
        }
    }
}
#if OBFUSCATOR_RUNTIME // obfuscator runtime: its base types are not in the tree and nothing in the product uses it
internal sealed class DoubleValue : ValueBase {
    private double value;
    public DoubleValue() : base(17) {
    }
    public double Value() {
        return this.value;
    }
    public void Value(double value) {
        this.value = value;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public override object GetBoxedValue() {
        return this.Value();
    }
    [System.Runtime.CompilerServices.SpecialName]
    public override void SetBoxedValue(object val) {
        this.Value(System.Convert.ToDouble(val));
    }
    public override ValueBase Clone() {
        DoubleValue copy = new DoubleValue();
        copy.Value(this.value);
        copy.SetName(this.GetName());
        return copy;
    }
    public override ValueBase AssignFrom(ValueBase obj) {
        this.SetName(obj.GetName());
        switch (obj.GetKind())  {
        case 17:
            this.Value(((DoubleValue)(obj)).Value());
            break;
        case 16:
            this.Value((double)((FloatValue)(obj)).GetValue());
            break;
        case 7:
            this.Value((double)((ByteValue)(obj)).Value());
            break;
        case 5:
            this.Value((double)((Int16Value)(obj)).GetValue());
            break;
        case 10:
            this.Value((double)((DecimalValue)(obj)).Value());
            break;
        case 22:
            this.Value((double)((LongValue)(obj)).Value());
            break;
        case 1:
            this.Value((double)((SByteValue)(obj)).Value());
            break;
        case 15:
            this.Value((double)((DecimalValue2)(obj)).Value());
            break;
        case 24:
            this.Value((double)((UIntValue)(obj)).Value());
            break;
        case 14:
            this.Value((double)((UInt64Value)(obj)).GetValue());
            break;
        case 11:
            this.Value(System.Convert.ToDouble(((ObjectCell)(obj)).GetValue()));
            break;
        default:
            throw new System.ArgumentOutOfRangeException();
        }
        return this;
    }
}
#endif
internal sealed class ChannelListenerAdapter : Ace.ICommunicationChannelListener {
    private readonly System.EventHandler<Ace.CommunicationChannelDataReceivedEventArgs> dataReceived;
    private readonly System.UnhandledExceptionEventHandler errorHandler;
    internal ChannelListenerAdapter(System.EventHandler<Ace.CommunicationChannelDataReceivedEventArgs> communicationChannelDataReceivedEventArgs, System.UnhandledExceptionEventHandler exceptionEventHandler) {
        dataReceived = communicationChannelDataReceivedEventArgs;
        errorHandler = exceptionEventHandler;
    }
    void Ace.ICommunicationChannelListener.OnData(object sender, Ace.CommunicationChannelDataReceivedEventArgs e) {
        dataReceived(sender, e);
    }
    void Ace.ICommunicationChannelListener.OnError(object sender, System.UnhandledExceptionEventArgs error) {
        errorHandler(sender, error);
    }
}
internal sealed partial class ConnectionReadyHandler : IConnectionReadyHandler {
    private readonly ActivityLog ErrorLog;
    private readonly UdPluginApi.Utilities.IUdFailureLog ufLog;
    private readonly RalroLin.Api.ILog ServiceLog;
    private readonly DeviceHandleRegistry Channel;
    internal ConnectionReadyHandler(ActivityLog errorLog, UdPluginApi.Utilities.IUdFailureLog ufLog, RalroLin.Api.ILog serviceLog, DeviceHandleRegistry channel) {
        ErrorLog = errorLog;
        this.ufLog = ufLog;
        ServiceLog = serviceLog;
        Channel = channel;
    }
    void IConnectionReadyHandler.StopCommandAndControl(int clientId, int deviceId) {
        ConnectionReadyContext context = new ConnectionReadyContext();
        context.owner = this;
        try {
            ErrorLog.LogEvent(LogCategory.Request, StringLookup.GetString(282931541), new object[] { clientId, deviceId });
            if (Channel.TryGetDevice(deviceId, out context.device) && (context.device.GetDeviceEvents() != null)) {
                System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(context.Run));
            }
        } catch (System.Exception e) {
            if (ufLog.LogOn)
                ufLog.Write(string.Format(StringLookup.GetString(282930836), clientId, deviceId, e));
            ErrorLog.LogException(e, StringLookup.GetString(282930906));
        }
    }
    private sealed partial class ConnectionReadyContext {
        public ConnectionReadyHandler owner;
        public ConnectionHandle device;
        public ConnectionReadyContext() {
        }
    }
}
#if OBFUSCATOR_RUNTIME // obfuscator runtime: its reading and writing half is not in the tree and only the left-out BinaryDataReader uses it
internal abstract partial class AbstractStream : System.IDisposable {
    public abstract bool IsOpen();
    public abstract void SetPosition(long position);
    public abstract long Seek(long offset, int origin);
    public abstract void SetLength(long value);
    protected AbstractStream() {
    }
    public virtual void Close() {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
    public void Dispose() {
        Close();
    }
    protected virtual void Dispose(bool disposing) {
    }
    public virtual int ReadByte() {
        byte[] oneByteArray = new byte[1];

        if (Read(oneByteArray, 0, 1) == 0) {
            return -1;
        }

        return oneByteArray[0];
    }
    public virtual void WriteByte(byte value) {
        byte[] oneByteArray = new byte[1];

        oneByteArray[0] = value;
        Write(oneByteArray, 0, 1);
    }
}
#endif
internal abstract class PollingOperation : CallbackAsyncResult {
    private readonly UdPluginApi.Utilities.IUdFailureLog ufLog;
    private readonly MessageChannel dmData;
    private readonly System.Threading.Timer scheduleTimer;
    protected abstract void Start(MessageChannel dmData);
    protected abstract void OnComplete(MessageChannel dmData);
    internal PollingOperation(UdPluginApi.Utilities.IUdFailureLog ufLog, MessageChannel dmData, System.AsyncCallback callback, object state) : base(callback, state) {
        this.ufLog = ufLog;
        this.dmData = dmData;
        scheduleTimer = new System.Threading.Timer(OnTimeout);
    }
    protected void HandlePoll(garrilix.ixviro.messages.srp.MessageContainer archiveData, int dmInterval) {
        try {
            Start(dmData);
            dmData.Send(archiveData);
            scheduleTimer.Change(dmInterval, System.Threading.Timeout.Infinite);
        } catch (System.Exception e) {
            if (ufLog.LogOn)
                ufLog.Write(string.Format(StringLookup.GetString(282937916), archiveData, dmInterval, e));
            Finish();
            SetException(e);
        }
    }
    protected void Finish() {
        scheduleTimer.Dispose();
        OnComplete(dmData);
    }
    protected void FailWith(System.Exception e) {
        Finish();
        SetException(e);
    }
    protected void HandleData(garrilix.ixviro.messages.srp.ApplicationData response) {
        System.InvalidOperationException e = new System.InvalidOperationException(CommunicationManager.Properties.Resources.ErrorUnexpectedResponse);
        e.Data.Add(StringLookup.GetString(282937922), response);
        FailWith(e);
    }
    protected void HandlePong(garrilix.ixviro.messages.srp.Pong response) {
        System.InvalidOperationException e = new System.InvalidOperationException(CommunicationManager.Properties.Resources.ErrorUnexpectedResponse);
        e.Data.Add(StringLookup.GetString(282937922), response);
        FailWith(e);
    }
    protected void HandleStatus(garrilix.ixviro.messages.srp.Status response) {
        if (response.status_code != garrilix.ixviro.messages.srp.Status.StatusCode.OK) {
            System.Exception e = new System.Exception(response.status_text);
            FailWith(e);
        } else {
            Finish();
            SetException(null);
        }
    }
    private void OnTimeout(object state) {
        System.TimeoutException e = new System.TimeoutException();
        FailWith(e);
    }
}
internal sealed class ServiceComponentFactory {
    readonly UdPluginApi.Utilities.IUdFailureLog UfLog;
    readonly RalroLin.Api.ISettingsLocations ApplicationSettingsLocations;
    readonly ZalvaRel.Settings.ServiceSettings ServiceSettings;
    internal ServiceComponentFactory(UdPluginApi.Utilities.IUdFailureLog ufLog, RalroLin.Api.ISettingsLocations applicationSettingsLocations) {
        UfLog = ufLog;
        ApplicationSettingsLocations = applicationSettingsLocations;
        ServiceSettings = LoadSettings();
    }
    internal IUiLanguageSettings CreateUiLanguageSettings() {
        return new UiLanguageSettingsAdapter(ServiceSettings);
    }
    internal IDebugSettings CreateDebugSettings() {
        return new DebugSettingsAdapter(ServiceSettings);
    }
    internal ConfigSource CreateConfigSource() {
        return (ServiceSettings.TDA75xx == null) ? null : new ServiceSettingsAdapter(ServiceSettings);
    }
    internal IActionNotifier CreateModemServers() {
        return new ModemServerEnumerable(ServiceSettings, new System.Action(ReloadModemServers));
    }
    internal TcpServerCollectionBase CreateTcpServers() {
        return new TcpServerEnumerable(ServiceSettings);
    }
    internal OhServerCollectionBase CreateOhServers() {
        return new OhServerEnumerable(ServiceSettings);
    }
    void ReloadModemServers() {
        ServiceSettings.ModemServers = LoadSettings().ModemServers;
    }
    ZalvaRel.Settings.ServiceSettings LoadSettings() {
        return ZalvaRel.Settings.BaseSettings<ZalvaRel.Settings.ServiceSettings>.LoadFromFile(UfLog, ApplicationSettingsLocations.Service).Value;
    }
}
#if OBFUSCATOR_RUNTIME // obfuscator runtime: its base types are not in the tree and nothing in the product uses it
internal sealed class SByteValue : ValueBase {
    private sbyte value;
    public SByteValue() : base(1) {
    }
    public sbyte Value() {
        return this.value;
    }
    public void Value(sbyte value) {
        this.value = value;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public override object GetBoxedValue() {
        return this.Value();
    }
    [System.Runtime.CompilerServices.SpecialName]
    public override void SetBoxedValue(object val) {
        if (val is byte)  {
            this.Value(((sbyte)(((byte)(val)))));
        } else {
            if (val is short)  {
                this.Value(((sbyte)(((short)(val)))));
            } else {
                if (val is int)  {
                    this.Value(((sbyte)(((int)(val)))));
                } else {
                    if (val is long)  {
                        this.Value(((sbyte)(((long)(val)))));
                    } else {
                        if (val is ushort)  {
                            this.Value(((sbyte)(((ushort)(val)))));
                        } else {
                            if (val is uint)  {
                                this.Value(((sbyte)(((uint)(val)))));
                            } else {
                                if (val is ulong)  {
                                    this.Value(((sbyte)(((ulong)(val)))));
                                } else {
                                    if (val is float)  {
                                        this.Value(((sbyte)(((float)(val)))));
                                    } else {
                                        if (val is double)  {
                                            this.Value(((sbyte)(((double)(val)))));
                                        } else {
                                            this.Value(System.Convert.ToSByte(val));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
    public override ValueBase Clone() {
        SByteValue copy = new SByteValue();
        copy.Value(this.value);
        copy.SetName(this.GetName());
        return copy;
    }
    public override ValueBase AssignFrom(ValueBase obj) {
        this.SetName(obj.GetName());
        switch (obj.GetKind())  {
        case 19:
            this.Value(System.Convert.ToSByte(((BooleanVariant)(obj)).GetValue()));
            break;
        case 1:
            this.Value(((SByteValue)(obj)).Value());
            break;
        case 21:
            this.Value(System.Convert.ToSByte(((EnumValueWrapper)(obj)).GetValue()));
            break;
        case 7:
            this.Value(((sbyte)(((ByteValue)(obj)).Value())));
            break;
        case 5:
            this.Value(((sbyte)(((Int16Value)(obj)).GetValue())));
            break;
        case 10:
            this.Value(((sbyte)(((DecimalValue)(obj)).Value())));
            break;
        case 15:
            this.Value(((sbyte)(((DecimalValue2)(obj)).Value())));
            break;
        case 24:
            this.Value(((sbyte)(((UIntValue)(obj)).Value())));
            break;
        case 22:
            this.Value(((sbyte)(((LongValue)(obj)).Value())));
            break;
        case 14:
            this.Value(((sbyte)(((UInt64Value)(obj)).GetValue())));
            break;
        case 11:
            this.Value(System.Convert.ToSByte(((ObjectCell)(obj)).GetValue()));
            break;
        case 26:
            this.Value(((sbyte)(((int)((System.IntPtr)((IntPtrCell)(obj)).GetValue())))));
            break;
        case 16:
            this.Value(((sbyte)(((FloatValue)(obj)).GetValue())));
            break;
        case 17:
            this.Value(((sbyte)(((DoubleValue)(obj)).Value())));
            break;
        default:
            throw new System.ArgumentOutOfRangeException();
        }
        return this;
    }
}
#endif
