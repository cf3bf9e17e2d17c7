/*
 * Declares the shared types for command control: public enums for service actions and for choosing
 * diagnostic reports, a public contract that pairs a device-operation handler with command and
 * device numbers, and a progress delegate for the PirCam area. It also declares assembly-internal
 * interfaces and enums for status notification, device lookup, command execution and camera view
 * control. The file holds no logic, so implementers and callers depend only on these signatures
 * and on the numbers the enums assign.
 */
using System;

namespace EvteTix.CommandControl
{
    #region public enumerations
    /// <summary>
    /// Members take implicit values from None = 0 to Deactivate = 4, so reordering them changes any
    /// stored or compared number.
    /// </summary>
    public enum ServiceActions { None, Close, Start, Activate, Deactivate };
    #endregion
    #region public interfaces definitions
    /// <summary>
    /// Defines the IAsyncControlFormAction interface
    /// </summary>
    public interface IAsyncControlFormAction
    {
        System.EventHandler<UdPluginApi.Events.EventUdDevicePerformOperationParameters> Action { get; set; }
        int CommandIdentifier { get; set; }
        int DeviceIdentifier { get; set; }
        int DeviceType { get; set; }
    }
    #endregion
    /// <summary>
    /// Bits 0 to 4 select report kinds, bits 5 to 7 the I/O boards and maintenance contact, and
    /// bits 8 to 30 device categories; bit 31 stays unused, so every combination is a non-negative
    /// int.
    /// </summary>
    [Flags]
    public enum DiagnosticReportElement
    {
        None = 0,

        FlagsReport = 1,
        DeviceStatesReport = 2,
        ActivationReport = 4,
        RSSIReport = 8,
        IsolatedZonesReport = 16,

        /// <summary>
        /// AllReports leaves out FlagsReport: 2 | 4 | 8 | 16 = 30, so a test against AllReports
        /// does not cover bit 0.
        /// </summary>
        AllReports = DeviceStatesReport | ActivationReport | RSSIReport | IsolatedZonesReport,

        SystemDev = 1 << 8,
        PanelDev = 1 << 9,
        CalendarDev = 1 << 10,
        AreasDev = 1 << 11,
        ZonesDev = 1 << 12,
        RasDev = 1 << 13,
        OutputDev = 1 << 14,
        TriggerDev = 1 << 15,
        FilterDev = 1 << 16,
        PCConnDev = 1 << 17,
        CSDev = 1 << 18,
        DgpDev = 1 << 19,
        UserDev = 1 << 20,
        UserGrpDev = 1 << 21,
        ExceptionDev = 1 << 22,
        FobDev = 1 << 23,
        AreaGroupsDev = 1 << 24,
        CameraDev = 1 << 25,
        ReaderDev = 1 << 26,
        DoorDev = 1 << 27,
        ScheduleDev3 = 1 << 28,
        SpecialDayDev = 1 << 29,
        VocDev = 1 << 30,
        /// <summary>
        /// The diagnostics view's (010) I/O boards and maintenance contact take the free bits 5
        /// to 7; All selects every report, flag and one of these.
        /// </summary>
        IoBoardA = 1 << 5,
        IoBoardB = 1 << 6,
        MaintenanceContact = 1 << 7,
        
        /// <summary>
        /// Covers only bits 8 to 30, the 23 device categories; a new category member is not part of
        /// AllFlags unless it is also listed here.
        /// </summary>
        AllFlags = SystemDev | PanelDev | CalendarDev | AreasDev | ZonesDev | RasDev | OutputDev | TriggerDev |
                   FilterDev | PCConnDev | CSDev | DgpDev | UserDev | UserGrpDev | ExceptionDev | FobDev |
                   AreaGroupsDev | CameraDev | ReaderDev | DoorDev | ScheduleDev3 | SpecialDayDev | VocDev,
        /// <summary>
        /// Sets every bit from 0 to 30, including all three of IoBoardA, IoBoardB and
        /// MaintenanceContact, which gives 0x7FFFFFFF, equal to int.MaxValue.
        /// </summary>
        All = FlagsReport | AllReports | AllFlags | IoBoardA | IoBoardB | MaintenanceContact,
    }
}

namespace EvteTix.CommandControl.PirCam
{
    /// <summary>
    /// Receives the step as a plain int; the delegate itself sets no range.
    /// </summary>
    public delegate void ProgressInfo(int step);
}

/// <summary>
/// These interfaces and the enums below sit outside any namespace, so they belong to the global
/// namespace and, being internal, are visible only inside this assembly. They name namespaced types
/// by full path but write CommandArgs, DeviceSession and the sibling interfaces bare.
/// </summary>
internal interface IStatusNotifier
{
    void Refreshed(System.EventHandler value);
    void Faulted(System.EventHandler value);
    void Refreshed();
    void Faulted();
    void Reset();
}

internal interface IDeviceProvider
{
    ISensorLookup Attach(EvteTix.Utilities.ATSDevices device);
    DeviceSession Attach();
}

internal interface IViewController
{
    void Opened(System.EventHandler value);
    void Closed(System.EventHandler value);
    void Reposition(int x, int y, int z);
    void Open();
}

internal interface ISensorLookup
{
    IDeviceInfo Lookup(int commandIdOrTag);
}

/// <summary>
/// Because Execute has many overloads, the argument's static type picks the one called. A short
/// variable binds to Execute(short) while an int literal binds to Execute(int), and an object[]
/// argument binds to Execute(object[]) rather than Execute(object).
/// </summary>
internal interface ICommandExecutor
{
    CommandArgs Execute();
    void Execute(CommandArgs args);
    void Execute(object[] arguments);
    void PrepareQuery();
    void Stop();
    void Execute(int value);
    void Pause();
    void Execute(short value);
    void Resume();
    void PrepareQuery(int value);
    void Execute(UdPluginApi.Framework.IUdContext context, int deviceId, int commandId, System.EventHandler<UdPluginApi.Events.EventUdDevicePerformOperationParameters> handler);
    void Execute(System.Windows.Forms.IWin32Window owner);
    void Execute(object sender, System.EventArgs e);
    void Execute(int commandId, object argument);
    void Execute(int commandId, object[] arguments, byte[] data);
    void Execute(object argument);
}

internal interface IPirCamController : IStatusNotifier
{
    void ViewSelected2(System.EventHandler<EvteTix.CommandControl.PirCam.PirCamViewSelectionEventArgs> value);
    void ViewSelected(System.EventHandler<EvteTix.CommandControl.PirCam.PirCamViewSelectionEventArgs> value);
    void ViewOpened(System.EventHandler<EvteTix.CommandControl.PirCam.PirCamViewSelectionEventArgs> value);
    void ViewChanged(System.EventHandler<EvteTix.CommandControl.PirCam.PirCamViewSelectionEventArgs> value);
    void ViewReset(System.EventHandler<EvteTix.CommandControl.PirCam.PirCamViewSelectionEventArgs> value);
    void ViewReset2(System.EventHandler<EvteTix.CommandControl.PirCam.PirCamViewSelectionEventArgs> value);
    void ViewLoaded(System.EventHandler<EvteTix.CommandControl.PirCam.PirCamViewSelectionEventArgs> value);
    void ViewLoaded2(System.EventHandler<EvteTix.CommandControl.PirCam.PirCamViewSelectionEventArgs> value);
    void ViewClosed2(System.EventHandler<EvteTix.CommandControl.PirCam.PirCamViewSelectionEventArgs> value);
    void ViewClosed(System.EventHandler<EvteTix.CommandControl.PirCam.PirCamViewSelectionEventArgs> value);
    void ViewHidden(System.EventHandler<EvteTix.CommandControl.PirCam.PirCamViewSelectionEventArgs> value);
    void ViewShown(System.EventHandler<EvteTix.CommandControl.PirCam.PirCamViewSelectionEventArgs> value);
    void ImageEncoder2(System.Func<System.Drawing.Image, byte[]> value);
    void ImageEncoder(System.Func<System.Drawing.Image, byte[]> value);
    void Start();
    void Start(int num, string fileName);
    void Start(int num, string fileName, int origcam);
    void Start(int DevNum);
    void Start(EvteTix.Utilities.common.PictureData PictureData);
    void Stop();
    void Start(System.Drawing.Image imageFromSqlite, EvteTix.Utilities.common.PictureData pdt);
    void Start(System.Exception exception);
    void Start(EvteTix.CommandControl.LiveEventLogItem logItem);
    IViewController GetViewController();
    IUpdatable GetOptions();
    /// <summary>
    /// Start(bool) and Start(int) never compete, because C# has no conversion from bool to int.
    /// </summary>
    void Start(bool offLine);
}

internal interface IUpdatable
{
    void Updated(System.EventHandler value);
    void Updated2(System.EventHandler value);
    void Update(string folderPath);
    void Update(int number);
    void Update();
}

internal interface IDeviceInfo
{
    int Priority();
    string Title();
    string CmdFromQOut();
    string CmdFromONTable();
}

/// <summary>
/// Implicit values: None 0, Enabled 1, Activate 2, Deactivate 3.
/// </summary>
internal enum ActivationMode
{
    None = 0,
    Enabled,
    Activate,
    Deactivate,
}

internal enum DiagnosticTest
{
    None = 0,
    SensorTest
}

/// <summary>
/// Without a [Flags] attribute and with sequential values (Refresh 1, Enabled 2), Refresh | Enabled
/// yields 3, which matches no named member.
/// </summary>
internal enum DeviceFlags
{
    None = 0,
    Refresh,
    Enabled
}
