using UdPluginApi.Events;
using System;

namespace UdPluginApi.Data
{
    /// <summary>
    /// Marked Flags, but the values run 0 to 12 and are not powers of two, so combining them gives
    /// wrong results; use them as single values.
    /// </summary>
    [Flags]
    public enum ControlViewAction
    {
        None,
        Reset,
        Show,
        Close,
        Clear,
        Finished,
        EnableActions,
        AddObject,
        PassVersion,
        RemoveObject,
        GetResult,
        GetFile,
        ShowParameters,
        // Classic command & control: an operation for a view, a status report, a log row.
        Operation,
        ReportStatus,
        SetLogViewItem,
        // EvteTix command & control (011): the actions its device control router and view handle.
        InitialValues,
        SetFactoryLimitations,
        ApplyViewLimitations,
        PrintViewToBitmap,
        SetCommandIdentifier,
        SetControlValues,
        SetControlValue,
        Enable,
        TwoStepOperation,
        EmbeddedViewClosed,
        Create,
        ControlFactory,
        DataAddition,
        OperationStart,
        Visibility,
        // BraleNix command & control (003): the actions its ControlViewRouter and view handle. Its display
        // and hide actions are the numbers their senders use: the control base's start and end
        // (DeviceControlBase: EvteTix's StartControl and EndControl below), the set controls' Reset and the
        // unset's Close (the range test's BeginAction and EndAction below are these two); which sender's
        // action is which is written here, after what each view does with it.
        DisplayingView = StartControl,
        DisplayingViewOnNewThread = Reset,
        HidingViewOnOldThread = Close,
        HiddenView = EndControl,
        DeviceBits = Visibility + 5,
        Refresh = Visibility + 6,
        ForwardedObjectValue = Visibility + 7,
        ByteStream = Visibility + 8,
        ContextMenuItemSelected = Visibility + 9,
        ContextMenuItemSelectedWithFolder = Visibility + 10,
        Method = Visibility + 11,
        Data = Visibility + 12,
        ChangeOption = Visibility + 13,
        // The CDC handler's list items and captions (CdcDeviceCommandHandler) are the router's lists and bytes.
        AddListItem = ForwardedObjectValue,
        AddCaption = ByteStream,
        // IXRIREL command & control (044): the actions its dialog router and RSSI updater use. The
        // router's mode, array, result and file actions are the numbers 044's controls send them under
        // (TypedControl: mode 6, array 7, parameters 10, bytes 11).
        AddingControl = Create,
        UserFinished = Finished,
        ClearArea = Clear,
        SetEnabledState = Enable,
        MakeVisibleToLaunchContext = Show,
        ListViewSelectionChanged = Visibility + 16,
        AddingFilenames,
        DelayValue = EnableActions,
        SecondsValueArray = AddObject,
        EditedClass1PriValue = Visibility + 20,
        OperationComplete = GetResult,
        TestComplete = GetFile,
        SetRssi = Visibility + 23,
        // IXRIREL command & control controls (044): the set control's list is cleared (the unset
        // control sends Clear's number at the same step), a report's result, a range test's
        // completion and start, the inverted walk test's view.
        Update = Clear,
        ShowResult = SetRssi + 1,
        Control_CompleteSuccess,
        Control_Active,
        InvertedWalkTest,
        // Classic walk test (024 ControlViewPanelBase): a view task asks its view to open, which the view's router
        // does for an Operation.
        LoadDevice = Operation,
        // EvteTix command & control (011): the actions its controls (ControlCommandBase and the base
        // joined from ZENBEZA 035) raise; each is the router's action of the same arguments.
        StartControl = InitialValues,
        EndControl = PrintViewToBitmap,
        ShowMeasurement = EmbeddedViewClosed,
        ShowButtonState = TwoStepOperation,
        ShowDipSwitch = SetControlValues,
        ShowInputState = SetCommandIdentifier,
        ShowKeyState = SetControlValue,
        ShowControllerState = InvertedWalkTest + 1,
        // ZENBEZA command & control (035): the actions its controls raise (ControlBase, GenericControlBase,
        // the CDC and sensor monitors) and its view router (ControlHost2) handles; its StartControl and
        // EndControl are EvteTix's above (no ZENBEZA router tells them from those). The router's Initialize
        // is the number its senders start a window with: the controls' StartControl and the CDC device
        // controller's Status.
        Initialize = StartControl,
        RefreshDevice = ShowControllerState + 2,
        SetOperationStepAsInteger,
        SetOperationStepAsIntArray,
        SetOperationStepAsObject,
        SetOperationStepAsByte,
        Report,
        SetOperationStepAsStringIntByteArray,
        DataManipulationResult,
        SetOperationStep,
        Enabled,
        Disabled,
        Busy,
        Abort,
        Execute,
        Completed,
        ShowDialog,
        Status = Initialize,
        // The CDC device controller's version and its devices' states are the router's object and int-array
        // steps, which hand them to the CDC window (CdcDevicePanel's ReceiveObject and ReceiveParams).
        Version = SetOperationStepAsObject,
        Details = ShowDialog + 3,
        DeviceAction = SetOperationStepAsIntArray,
        ChangeOriginalAction = ShowDialog + 5,
        ChangeSubOriginalAction,
        // BraleNix command & control (003): the actions its controls (DeviceControlBase<,>) raise. The
        // six the view base (ControlViewBase) raises are the router's (ControlViewRouter) under the
        // names the controls give them; the rest are the controls' own (StartControl, EndControl, Update and Completed
        // are the names above).
        CurrentIndicator = None,
        SelectedIndicators = Refresh,
        IndicatorsData = ForwardedObjectValue,
        Line_Number = DeviceBits,
        Line_IndicatorsData = ContextMenuItemSelected,
        Line_Response_Data = ContextMenuItemSelectedWithFolder,
        BeginAction = HidingViewOnOldThread,
        EndAction = DisplayingViewOnNewThread,
        Invalidate = ChangeSubOriginalAction + 3,
        Closed
    }
}
