using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using ZalvaRel.IoC;
using ZENBEZA.CommandControl;
using ZENBEZA.Log.Api;
using ZENBEZA.Plugin.Forms;
using ZENBEZA.Panel.Connection;
using ZENBEZA.Utilities;

/// <summary>
/// The device's command and control, its event log and its diagnostics, written from their callers
/// after the other families' devices (BraleNix 009's DevicePlugin, EvteTix 010's PanelPlugin): in the
/// client the commands show the device's views (the event log, 037's LogControl; the command and control
/// view, 035's CommandControlView) and the diagnostics view chooses the report's sections; in the
/// service the host's IUdCommandAndControl runs the session on the panel connection (038's
/// PanelConnection): 035's CommandControlController observes the panel, starts the controls of the
/// operations it is asked for and reads the panel for the reports (CommandControlReporter).
/// </summary>
internal sealed partial class DatabaseQueries : IUdCommandAndControl, IUdProgressIndicator
{
    private System.Windows.Forms.Control currentView;
    private ZENBEZA.Log.LogControl logControl;
    private CommandControlView commandControlView;
    private CommandControlController commandController;

    private IUdFailureLog FailureLog
    {
        get
        {
            IUdFailureLog log;
            return context.TryResolve(out log) ? log : null;
        }
    }

    #region The views (GuiProvider)

    /// <summary>
    /// The event log: the view is made once and refreshed each time it is shown.
    /// </summary>
    private void ShowLogControl()
    {
        if (logControl == null)
        {
            logControl = new ZENBEZA.Log.LogControl(FailureLog, context.Resolve<IUdDbConnectionFactory>(), context.Resolve<IZenbezaSettingsChanged>(), context.Resolve<IZenbezaSettings>(), context.Resolve<IEventClassificationMap>());
            ((IPluginControl)logControl).Show(DeviceIdentifier, Name).Dock = DockStyle.Fill;
        }

        logControl.RefreshLog();
        currentView = logControl;
    }

    /// <summary>
    /// The command and control view: made anew each time, its handlers bound to the device's events,
    /// then shown for the device and started.
    /// </summary>
    private void ShowCommandControlView()
    {
        IUdContextAuthorization authorization;
        Predicate<UdPermissionType> isAuthorized = context.TryResolve(out authorization) ? (Predicate<UdPermissionType>)authorization.IsAuthorized : (permission => true);
        var view = new CommandControlView(FailureLog, context.Resolve<IUdDbConnectionFactory>(), DeviceIdentifier, isAuthorized, context);
        view.UpdateSelectedFlagsHandler = (sender, args) => OnSelectedDeviceFlagsChanged?.Invoke(this, args);
        view.PerformOperationHandler = (sender, args) => OnDevicePerformOperation?.Invoke(this, args);
        view.DeviceLogHandler = OnDeviceLog;
        view.DevicesReportHandler = (sender, args) => OnDevicePerformReport?.Invoke(this, args);
        view.RequestResetCodeAction = RequestResetCode;
        view.ReconnectCommandAndControlHandler = (sender, args) => OnDeviceReconnectControl?.Invoke(this, args);
        commandControlView = view;
        ((IPluginControl)view).Show(DeviceIdentifier, Name).Dock = DockStyle.Fill;
        view.Start();
        currentView = view;
    }

    /// <summary>
    /// The diagnostic report's sections, chosen in the diagnostics view; on OK the host is asked for
    /// the report (PerformCommandReport in the service), its selection serialised as BraleNix's device
    /// sends it.
    /// </summary>
    internal override void ShowDiagnostics(IUdFailureLog log, IUdDbConnectionFactory dbFactory)
    {
        using (var view = new DiagnosticsView(DeviceIdentifier, dbFactory, log, DiagnosticReportElement.All))
        {
            if (view.ShowDialog() != DialogResult.OK)
                return;
            var selected = (DiagnosticReportElement)view.SelectedReportItems;
            OnDevicePerformReport?.Invoke(this, new EventUdDeviceReportParameters(DeviceIdentifier, DocumentType.Report, ContentType.DataStorageObject, ZalvaRel.Utilities.ObjectToByteArray(selected)));
        }
    }

    private void DisposeControlViews()
    {
        currentView = null;
        commandControlView?.Dispose();
        commandControlView = null;
        logControl?.Dispose();
        logControl = null;
    }

    #endregion

    #region IUdCommandAndControl (the service's session on the panel)

    /// <summary>
    /// Starts command and control: the controller observes the panel connection's status and starts
    /// polling the selected entity.
    /// </summary>
    void IUdCommandAndControl.StartCommandAndControl()
    {
        if (commandController == null)
        {
            commandController = new CommandControlController(FailureLog, Panel, DeviceIdentifier, context.Resolve<IUdDbConnectionFactory>());
            commandController.UpdateFlagsCallback = (sender, args) => OnDeviceFlagsChanged?.Invoke(this, args);
            commandController.UpdateTimeCallback = (sender, args) => OnDeviceTimeChanged?.Invoke(this, args);
            commandController.UpdateLiveLogCallback = (sender, args) => OnDeviceLiveLogChanged?.Invoke(this, args);
            commandController.DeviceLogCallback = OnDeviceLog;
            commandController.DeviceControlProgressChangedCallback = (sender, args) => OnDeviceControlProgressChanged?.Invoke(this, args);
            commandController.DeviceReportCallback = (sender, args) => OnFile?.Invoke(this, args);
            commandController.DeviceControlViewActionCallback = (sender, args) => OnDeviceControlViewChanged?.Invoke(this, args);
        }

        ((IActiveSystemControl)Panel).StartCommandAndControl(commandController);
        ((ICommandController)commandController).Start();
    }

    void IUdCommandAndControl.StopCommandAndControl()
    {
        if (commandController == null)
            return;
        ((ICommandController)commandController).Stop();
        ((IActiveSystemControl)Panel).StopCommandAndControl();
        commandController = null;
    }

    void IUdCommandAndControl.ReconnectCommandAndControl(string login)
    {
        if (commandController == null)
            ((IUdCommandAndControl)this).StartCommandAndControl();
        ((ICommandController)commandController).Reconnect(login);
    }

    // The device log (the view's and the controller's entries): the host's log, with their severity
    // and code (as BraleNix 009's device).
    void IUdCommandAndControl.LogCommandAndControl(UdLogSeverity severity, int code, string message) =>
        context.Resolve<IUdContextLog>().Log(severity, code, message);

    private void OnDeviceLog(object sender, EventUdDeviceLog e) =>
        ((IUdCommandAndControl)this).LogCommandAndControl(e.Severity, e.Code, e.Message);

    void IUdCommandAndControl.RequestDeviceFlags(int deviceType) => commandController?.RequestDeviceFlags((ZENBEZADevices)deviceType);

    int IUdCommandAndControl.RequestResetCode() => commandController == null ? 0 : commandController.GetResetCode();

    /// <summary>
    /// An operation of the view: the controller starts its control on the panel connection, or passes
    /// a service action to the running one.
    /// </summary>
    void IUdCommandAndControl.PerformOperation(int deviceType, int commandId, int[] deviceList, int actionType, params object[] args)
    {
        if (commandController == null)
            commandController = new CommandControlController(FailureLog, Panel, DeviceIdentifier, context.Resolve<IUdDbConnectionFactory>())
            {
                DeviceLogCallback = OnDeviceLog,
                DeviceControlProgressChangedCallback = (sender, e) => OnDeviceControlProgressChanged?.Invoke(this, e),
                DeviceControlViewActionCallback = (sender, e) => OnDeviceControlViewChanged?.Invoke(this, e),
                DeviceReportCallback = (sender, e) => OnFile?.Invoke(this, e),
            };
        commandController.PerformOperation(deviceType, commandId, deviceList, actionType, args);
    }

    /// <summary>
    /// The diagnostic report (DocumentType.Report) or the isolated zones (DocumentType.Input), read
    /// from the panel and sent to the host as an HTML file. The reporter's reads need command and
    /// control: without a running session it is started for the report and stopped after it (as
    /// BraleNix 009's device does).
    /// </summary>
    void IUdCommandAndControl.PerformCommandReport(DocumentType docType, params object[] args)
    {
        bool started = commandController == null || !((IActiveSystemControl)Panel).IsActive;
        try
        {
            if (started)
                ((IUdCommandAndControl)this).StartCommandAndControl();
            byte[] report = CommandControlReporter.GetReport(context.Resolve<IUdAccountCodeHelper>(), FailureLog, Panel, DeviceIdentifier, commandController, args == null || args.Length == 0 ? null : args, this, docType, commandController.UserLogin);
            if (report != null)
                OnFile?.Invoke(this, new EventUdFileParameters(0, DeviceIdentifier, report, ContentType.Html, docType));
        }
        finally
        {
            if (started)
                ((IUdCommandAndControl)this).StopCommandAndControl();
        }
    }

    /// <summary>
    /// Every area of the panel is set (with or without its zones' test) or unset.
    /// </summary>
    void IUdCommandAndControl.PerformArmAll() => PerformOnAllAreas(AreaCommand.Set);

    void IUdCommandAndControl.PerformArmWithZones() => PerformOnAllAreas(AreaCommand.SetAreasWithZones);

    void IUdCommandAndControl.PerformDisarmAll() => PerformOnAllAreas(AreaCommand.Unset);

    private void PerformOnAllAreas(AreaCommand command)
    {
        if (commandController == null)
            return;
        StatusDeviceData areas = commandController.GetStatusDevice(ZENBEZADevices.AreasDev);
        int[] indexes = areas == null || areas.DeviceList == null ? new int[0] : areas.DeviceList.Where(r => r.Enable).Select(r => r.Index).ToArray();
        ((IUdCommandAndControl)this).PerformOperation((int)ZENBEZADevices.AreasDev, (int)command, indexes, 0);
    }

    #endregion

    #region IUdProgressIndicator (the report's progress)

    void IUdProgressIndicator.Progress(int percent, string message)
    {
        Progress = percent;
        Message = message;
        NotifyProgress();
    }

    void IUdProgressIndicator.Warn(string message, Exception exception)
    {
        ErrorState = UdProgressError.Warn;
        Message = message;
        NotifyProgress();
    }

    void IUdProgressIndicator.Finish()
    {
        State = ProgressState.Finished;
        Progress = 100;
        NotifyProgress();
    }

    void IUdProgressIndicator.Start(string description, int completeCommandIdentifier)
    {
        State = ProgressState.Active;
        Message = description;
        CompleteCommandIdentifier = completeCommandIdentifier;
        Progress = 0;
        NotifyProgress();
    }

    private void NotifyProgress() =>
        OnProgress?.Invoke(this, new EventUdProgressParameters(Active, Name, Message, Progress, DeviceIdentifier, ErrorState, CompleteCommandIdentifier, Canceled));

    #endregion
}
