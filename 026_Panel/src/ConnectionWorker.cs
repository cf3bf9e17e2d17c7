using Classic.Panel;
using Classic.Panel.Connection;
using Classic.Panel.Diagnostics;
using Classic.Utilities;
using Ace;
using Ace.Ats;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Resources;
using System.Threading;
using System.Xml;
using UdPluginApi.Utilities;
using ZalvaRel.Extensions;

internal abstract class ConnectionWorker : ConnectionJob
{
    #region Fields

    private readonly IPanelStatusObserver statusObserver;
    private readonly IDisposable resource;
    private bool cancelRequested;
    private Thread workerThread;
    private readonly object syncRoot = new object();
    private Atomic<Action<Exception>> errorHandler = new Atomic<Action<Exception>>();

    #endregion

    #region Constructors

    internal ConnectionWorker(ClassicConnection connection, IPanelStatusObserver observer, IDisposable resource)
        : base(connection, new ProgressIndicatorAdapter())
    {
        (ProgressIndicator() as ProgressIndicatorAdapter).Attach(this);
        workerThread = new Thread(new ParameterizedThreadStart(ThreadProc));
        workerThread.IsBackground = true;
        statusObserver = new StatusObserverWrapper(observer);
        this.resource = resource;
    }

    #endregion

    #region Methods

    protected abstract void RunWorkerBody();

    internal IPanelStatusObserver GetStatusObserver()
    {
        return statusObserver;
    }

    internal void StartAndWait()
    {
        WorkerState state = new WorkerState();
        state.Owner = this;
        if ((workerThread.ThreadState & System.Threading.ThreadState.Unstarted) == 0)
        {
            lock (syncRoot)
            {
                cancelRequested = true;
                Monitor.Pulse(syncRoot);
            }
            workerThread.Join();
            cancelRequested = false;
            workerThread = new Thread(new ParameterizedThreadStart(ThreadProc));
            workerThread.IsBackground = true;
        }
        state.Error = null;
        Action<Exception> handler = new Action<Exception>(state.NotifyStarted);
        lock (errorHandler)
        {
            while (!errorHandler.CompareAndSet(null, handler))
            {
                Monitor.Wait(errorHandler);
            }
            workerThread.Start();
            Monitor.Wait(errorHandler);
        }
        if (state.Error != null)
        {
            ExceptionExtensions.PreserveStackTrace(state.Error);
            throw state.Error;
        }
    }

    internal void Shutdown()
    {
        lock (syncRoot)
        {
            cancelRequested = true;
            Monitor.Pulse(syncRoot);
        }
        do
        {
        } while (!workerThread.Join(1000));
        if (resource != null)
        {
            resource.Dispose();
        }
    }

    protected void ThrowIfCancelled()
    {
        if (cancelRequested)
        {
            throw new OperationCanceledException();
        }
    }

    protected override void PrepareStep()
    {
        errorHandler.Value(null);
        while (true)
        {
            ThrowIfCancelled();
            lock (syncRoot)
            {
                while (!cancelRequested)
                {
                    Monitor.Wait(syncRoot);
                }
            }
        }
    }

    private void ThreadProc(object state)
    {
        try
        {
            base.Execute(null);
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception ex)
        {
            Action<Exception> handler = errorHandler.Value;
            if (handler == null)
            {
                handler = new Action<Exception>(statusObserver.Warn);
            }
            handler(ex);
        }
    }

    private void ReportWarning(Exception exception)
    {
        statusObserver.Warn(exception);
    }

    #endregion

    #region Nested Types

    private sealed class WorkerState
    {
        public Exception Error;
        public ConnectionWorker Owner;

        public WorkerState()
        {
        }

        public void NotifyStarted(Exception error)
        {
            Error = error;
            lock (Owner.errorHandler)
            {
                Owner.errorHandler.CompareAndSet(Owner.errorHandler.Value, null);
                Monitor.PulseAll(Owner.errorHandler);
            }
        }
    }

    private sealed class ProgressIndicatorAdapter : IUdProgressIndicator
    {
        private ConnectionWorker owner;

        public ProgressIndicatorAdapter()
        {
        }

        public void Attach(ConnectionWorker owner)
        {
            this.owner = owner;
        }

        public void Warn(string text, Exception exception)
        {
            owner.ReportWarning(exception);
        }

        public void Progress(int value, string text)
        {
            owner.ThrowIfCancelled();
        }

        public void Start(string text, int maximum)
        {
        }

        public void Cancel()
        {
        }

        public void Finish()
        {
        }
    }

    private sealed class StatusObserverWrapper : IPanelStatusObserver
    {
        private readonly IPanelStatusObserver inner;

        internal StatusObserverWrapper(IPanelStatusObserver inner)
        {
            this.inner = inner;
        }

        // The wrapped observer gets every warning and event.
        public void Warn(Exception warning)
        {
            inner.Warn(warning);
        }

        public bool LogEvent(DateTime timeStamp, int uniqueId, int type, int eventId, int eventSource, int sourceId, string eventText, int? area, long? details)
        {
            return inner.LogEvent(timeStamp, uniqueId, type, eventId, eventSource, sourceId, eventText, area, details);
        }
    }

    #endregion
}

internal abstract class MessageDispatcherBase : PanelRequestBase
{
    #region Constructors

    protected MessageDispatcherBase()
    {
    }

    #endregion

    #region Methods

    internal override IMessage ExecuteRequest(IPanelConnection connection, int address, IMessage message)
    {
        if (address < 17)
        {
            return ((ClassicConnection)connection).ExecuteMessage(message);
        }
        int deviceNumber = (address - 17) / 4 + 1;
        AtsDgpDevice device = ((ClassicConnection)connection).CreateDGPDevice(deviceNumber);
        return ((ClassicConnection)connection).SendToDgpDevice(device, message);
    }

    internal override Dictionary<string, bool> ReadFlags(IMessage message)
    {
        Dictionary<string, bool> flags = new Dictionary<string, bool>();
        if (propertyNames != null)
        {
            foreach (KeyValuePair<string, string> pair in propertyNames)
            {
                flags.Add(pair.Key, (bool)message.GetProperty(pair.Value, 0, typeof(bool)));
            }
        }
        return flags;
    }

    #endregion
}

internal sealed class SettingsRequest : PanelRequestBase
{
    #region Constructors

    public SettingsRequest()
    {
    }

    #endregion

    #region Methods

    internal override string GetSequenceProperty()
    {
        return StringResolver.ResolveString(-296950536);
    }

    internal override MessageKind GetMessageKind()
    {
        return MessageKind.Settings;
    }

    internal override string GetMessageType()
    {
        return StringResolver.ResolveString(-296944472);
    }

    internal override string GetDisplayName()
    {
        return ResourceStrings.GetLocalizedText38();
    }

    internal override string GetReplyId()
    {
        return StringResolver.ResolveString(-296944463);
    }

    internal override void RegisterProperties()
    {
        propertyNames.Add(StringResolver.ResolveString(-296945039), StringResolver.ResolveString(-296944412));
        propertyNames.Add(StringResolver.ResolveString(-296945060), StringResolver.ResolveString(-296944441));
        propertyNames.Add(StringResolver.ResolveString(-296958552), StringResolver.ResolveString(-296944606));
        propertyNames.Add(StringResolver.ResolveString(-296958542), StringResolver.ResolveString(-296944616));
        propertyNames.Add(StringResolver.ResolveString(-296958570), StringResolver.ResolveString(-296944568));
        propertyNames.Add(StringResolver.ResolveString(-296958467), StringResolver.ResolveString(-296943684));
        propertyNames.Add(StringResolver.ResolveString(-296958523), StringResolver.ResolveString(-296943724));
        propertyNames.Add(StringResolver.ResolveString(-296958676), StringResolver.ResolveString(-296943632));
        propertyNames.Add(StringResolver.ResolveString(-296958663), StringResolver.ResolveString(-296943834));
        propertyNames.Add(StringResolver.ResolveString(-296958691), StringResolver.ResolveString(-296943843));
        propertyNames.Add(StringResolver.ResolveString(-296958618), StringResolver.ResolveString(-296943751));
        propertyNames.Add(StringResolver.ResolveString(-296958608), StringResolver.ResolveString(-296943785));
    }

    #endregion
}

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
[DebuggerNonUserCode]
internal sealed class ResourceStrings
{
    #region Fields

    private static ResourceManager resourceManager;
    private static CultureInfo resourceCulture;

    #endregion

    #region Constructors

    internal ResourceStrings()
    {
    }

    #endregion

    #region Methods

    internal static ResourceManager GetResourceManager()
    {
        if (resourceManager == null)
        {
            resourceManager = new ResourceManager(StringResolver.ResolveString(-296956006), typeof(ResourceStrings).Assembly);
        }
        return resourceManager;
    }

    internal static CultureInfo GetResourceCulture()
    {
        return resourceCulture;
    }

    internal static void SetResourceCulture(CultureInfo culture)
    {
        resourceCulture = culture;
    }

    internal static string GetLocalizedText01()
    {
        return GetResourceManager().GetString(StringResolver.ResolveString(-296956015), resourceCulture);
    }

    internal static string GetLocalizedText02()
    {
        return GetResourceManager().GetString(StringResolver.ResolveString(-296955906), resourceCulture);
    }

    internal static string GetLocalizedText03()
    {
        return GetResourceManager().GetString(StringResolver.ResolveString(-296955954), resourceCulture);
    }

    internal static string GetLocalizedText04()
    {
        return GetResourceManager().GetString(StringResolver.ResolveString(-296955944), resourceCulture);
    }

    internal static string GetLocalizedText05()
    {
        return GetResourceManager().GetString(StringResolver.ResolveString(-296956119), resourceCulture);
    }

    internal static string GetLocalizedText06()
    {
        return GetResourceManager().GetString(StringResolver.ResolveString(-296956146), resourceCulture);
    }

    internal static string GetLocalizedText07()
    {
        return GetResourceManager().GetString(StringResolver.ResolveString(-296956158), resourceCulture);
    }

    internal static string GetLocalizedText08()
    {
        return GetResourceManager().GetString(StringResolver.ResolveString(-296956138), resourceCulture);
    }

    internal static string GetLocalizedText09()
    {
        return GetResourceManager().GetString(StringResolver.ResolveString(-296956054), resourceCulture);
    }

    internal static string GetLocalizedText10()
    {
        return GetResourceManager().GetString(StringResolver.ResolveString(-296956034), resourceCulture);
    }

    internal static string GetLocalizedText11()
    {
        return GetResourceManager().GetString(StringResolver.ResolveString(-296956046), resourceCulture);
    }

    internal static string GetLocalizedText12()
    {
        return GetResourceManager().GetString(StringResolver.ResolveString(-296956090), resourceCulture);
    }

    internal static string GetLocalizedText13()
    {
        return GetResourceManager().GetString(StringResolver.ResolveString(-296956070), resourceCulture);
    }

    internal static string GetLocalizedText14()
    {
        return GetResourceManager().GetString(StringResolver.ResolveString(-296956250), resourceCulture);
    }

    internal static string GetLocalizedText15()
    {
        return GetResourceManager().GetString(StringResolver.ResolveString(-296956276), resourceCulture);
    }

    internal static string GetLocalizedText16()
    {
        return GetResourceManager().GetString(StringResolver.ResolveString(-296956264), resourceCulture);
    }

    internal static string GetLocalizedText17()
    {
        return GetResourceManager().GetString(StringResolver.ResolveString(-296956192), resourceCulture);
    }

    internal static string GetLocalizedText18()
    {
        return GetResourceManager().GetString(StringResolver.ResolveString(-296956221), resourceCulture);
    }

    internal static string GetLocalizedText19()
    {
        return GetResourceManager().GetString(StringResolver.ResolveString(-296956205), resourceCulture);
    }

    internal static string GetLocalizedText20()
    {
        return GetResourceManager().GetString(StringResolver.ResolveString(-296956357), resourceCulture);
    }

    internal static string GetLocalizedText21()
    {
        return GetResourceManager().GetString(StringResolver.ResolveString(-296956414), resourceCulture);
    }

    internal static string GetLocalizedText22()
    {
        return GetResourceManager().GetString(StringResolver.ResolveString(-296956307), resourceCulture);
    }

    internal static string GetLocalizedText23()
    {
        return GetResourceManager().GetString(StringResolver.ResolveString(-296956303), resourceCulture);
    }

    internal static string GetLocalizedText24()
    {
        return GetResourceManager().GetString(StringResolver.ResolveString(-296956322), resourceCulture);
    }

    internal static string GetLocalizedText25()
    {
        return GetResourceManager().GetString(StringResolver.ResolveString(-296957528), resourceCulture);
    }

    internal static string GetLocalizedText26()
    {
        return GetResourceManager().GetString(StringResolver.ResolveString(-296957516), resourceCulture);
    }

    internal static string GetLocalizedText27()
    {
        return GetResourceManager().GetString(StringResolver.ResolveString(-296957568), resourceCulture);
    }

    internal static string GetLocalizedText28()
    {
        return GetResourceManager().GetString(StringResolver.ResolveString(-296957464), resourceCulture);
    }

    internal static string GetLocalizedText29()
    {
        return GetResourceManager().GetString(StringResolver.ResolveString(-296957452), resourceCulture);
    }

    internal static string GetLocalizedText30()
    {
        return GetResourceManager().GetString(StringResolver.ResolveString(-296957499), resourceCulture);
    }

    internal static string GetLocalizedText31()
    {
        return GetResourceManager().GetString(StringResolver.ResolveString(-296957655), resourceCulture);
    }

    internal static string GetLocalizedText32()
    {
        return GetResourceManager().GetString(StringResolver.ResolveString(-296957644), resourceCulture);
    }

    internal static string GetLocalizedText33()
    {
        return GetResourceManager().GetString(StringResolver.ResolveString(-296957668), resourceCulture);
    }

    internal static string GetLocalizedText34()
    {
        return GetResourceManager().GetString(StringResolver.ResolveString(-296957589), resourceCulture);
    }

    internal static string GetLocalizedText35()
    {
        return GetResourceManager().GetString(StringResolver.ResolveString(-296957575), resourceCulture);
    }

    internal static string GetLocalizedText36()
    {
        return GetResourceManager().GetString(StringResolver.ResolveString(-296957627), resourceCulture);
    }

    internal static string GetLocalizedText37()
    {
        return GetResourceManager().GetString(StringResolver.ResolveString(-296957611), resourceCulture);
    }

    internal static string GetLocalizedText38()
    {
        return GetResourceManager().GetString(StringResolver.ResolveString(-296957789), resourceCulture);
    }

    internal static string GetLocalizedText39()
    {
        return GetResourceManager().GetString(StringResolver.ResolveString(-296957810), resourceCulture);
    }

    internal static string GetLocalizedText40()
    {
        return GetResourceManager().GetString(StringResolver.ResolveString(-296957824), resourceCulture);
    }

    internal static string GetLocalizedText41()
    {
        return GetResourceManager().GetString(StringResolver.ResolveString(-296957716), resourceCulture);
    }

    internal static string GetLocalizedText42()
    {
        return GetResourceManager().GetString(StringResolver.ResolveString(-296957701), resourceCulture);
    }

    internal static string GetLocalizedText43()
    {
        return GetResourceManager().GetString(StringResolver.ResolveString(-296957730), resourceCulture);
    }

    internal static string GetLocalizedText44()
    {
        return GetResourceManager().GetString(StringResolver.ResolveString(-296957911), resourceCulture);
    }

    internal static string GetLocalizedText45()
    {
        return GetResourceManager().GetString(StringResolver.ResolveString(-296957903), resourceCulture);
    }

    #endregion
}

internal sealed class ConfigEntry
{
    #region Fields

    private string primaryValue;
    private string secondaryValue;

    #endregion

    #region Constructors

    public ConfigEntry(XmlNode node)
    {
        SetPrimaryValue(string.Empty);
        SetSecondaryValue(string.Empty);
        foreach (XmlAttribute attribute in node.Attributes)
        {
            string name = attribute.Name;
            if (name == StringResolver.ResolveString(-296959442))
            {
                SetPrimaryValue(attribute.Value);
            }
            else if (name == StringResolver.ResolveString(-296957358))
            {
                SetSecondaryValue(attribute.Value);
            }
        }
    }

    #endregion

    #region Methods

    public string GetPrimaryValue()
    {
        return primaryValue;
    }

    internal void SetPrimaryValue(string value)
    {
        primaryValue = value;
    }

    public string GetSecondaryValue()
    {
        return secondaryValue;
    }

    internal void SetSecondaryValue(string value)
    {
        secondaryValue = value;
    }

    #endregion
}

internal class DiagnosticTestBase
{
    #region Fields

    protected readonly DiagnosticsEngine DiagnosticsEngine;
    private string title;
    private string description;

    #endregion

    #region Constructors

    internal DiagnosticTestBase(DiagnosticsEngine engine, string title, string description)
    {
        DiagnosticsEngine = engine;
        SetTitle(title);
        SetDescription(description);
    }

    #endregion

    #region Methods

    internal string GetTitle()
    {
        return title;
    }

    private void SetTitle(string value)
    {
        title = value;
    }

    internal string GetDescription()
    {
        return description;
    }

    private void SetDescription(string value)
    {
        description = value;
    }

    internal virtual void ExecuteForConnection(ClassicConnection connection, IDbCommand command, int id)
    {
    }

    internal virtual void ExecuteOnCommand(IDbCommand command, int id)
    {
    }

    #endregion
}

internal sealed class DatabaseDiagnosticTest : DiagnosticTestBase
{
    #region Constructors

    internal DatabaseDiagnosticTest(DiagnosticsEngine engine)
        : base(engine, StringResolver.ResolveString(-296951930), StringResolver.ResolveString(-296951905))
    {
    }

    #endregion

    #region Methods

    internal override void ExecuteOnCommand(IDbCommand command, int id)
    {
        command.Parameters.Clear();
        command.CommandText = StringResolver.ResolveString(-296951835);
        Extensions.AddParameter(command, StringResolver.ResolveString(-296954222), DbType.Int32).Value = id;
        command.ExecuteNonQuery();
    }

    internal override void ExecuteForConnection(ClassicConnection connection, IDbCommand command, int id)
    {
        IMessage request = connection.CreateMessage(StringResolver.ResolveString(-296951471));
        IMessage response = connection.ExecuteMessage(request);
        int value1 = (int)response.GetProperty(StringResolver.ResolveString(-296951680), 0, typeof(int));
        int value2 = (int)response.GetProperty(StringResolver.ResolveString(-296951657), 0, typeof(int));
        int value3 = (int)response.GetProperty(StringResolver.ResolveString(-296951573), 0, typeof(int));
        int value4 = (int)response.GetProperty(StringResolver.ResolveString(-296951583), 0, typeof(int));
        int value5 = (int)response.GetProperty(StringResolver.ResolveString(-296951564), 0, typeof(int));
        int value6 = (int)response.GetProperty(StringResolver.ResolveString(-296951607), 0, typeof(int));
        command.CommandText = StringResolver.ResolveString(-296952007);
        command.Parameters.Clear();
        Extensions.AddParameter(command, StringResolver.ResolveString(-296954222), DbType.Int32).Value = id;
        Extensions.AddParameter(command, StringResolver.ResolveString(-296953363), DbType.Int32).Value = value1;
        Extensions.AddParameter(command, StringResolver.ResolveString(-296953375), DbType.Int32).Value = value2;
        Extensions.AddParameter(command, StringResolver.ResolveString(-296953358), DbType.Int32).Value = value3;
        Extensions.AddParameter(command, StringResolver.ResolveString(-296953399), DbType.Int32).Value = value4;
        Extensions.AddParameter(command, StringResolver.ResolveString(-296953379), DbType.Int32).Value = value5;
        Extensions.AddParameter(command, StringResolver.ResolveString(-296953553), DbType.Int32).Value = value6;
        command.ExecuteNonQuery();
    }

    #endregion
}

internal sealed class DeviceIndexEntry
{
    #region Fields

    protected DeviceIndexData IndexData;
    protected List<ConfigEntry> Entries;
    private int index;

    #endregion

    #region Constructors

    public DeviceIndexEntry(XmlNode node)
    {
        Entries = new List<ConfigEntry>();
        SetIndex(int.Parse(node.Attributes[StringResolver.ResolveString(-296946803)].Value));
        foreach (XmlNode child in node.ChildNodes)
        {
            string name = child.Name;
            if (name == StringResolver.ResolveString(-296956930))
            {
                IndexData = new DeviceIndexData(child);
            }
            else if (name == StringResolver.ResolveString(-296959482))
            {
                Entries.Add(new ConfigEntry(child));
            }
        }
    }

    #endregion

    #region Methods

    public DeviceIndexData GetIndexData()
    {
        return IndexData;
    }

    public int GetIndex()
    {
        return index;
    }

    internal void SetIndex(int value)
    {
        index = value;
    }

    public List<ConfigEntry> GetEntries()
    {
        return Entries;
    }

    public ConfigEntry FindByValue(string value)
    {
        foreach (ConfigEntry entry in Entries)
        {
            if (entry.GetSecondaryValue() == value)
            {
                return entry;
            }
        }
        return null;
    }

    public ConfigEntry FindByKey(string key)
    {
        foreach (ConfigEntry entry in Entries)
        {
            if (entry.GetPrimaryValue() == key)
            {
                return entry;
            }
        }
        return null;
    }

    #endregion
}
