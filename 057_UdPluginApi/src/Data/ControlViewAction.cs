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
        // IXRIREL command & control (044): the actions its dialog router and RSSI updater use.
        AddingControl = Create,
        UserFinished = Finished,
        ClearArea = Clear,
        SetEnabledState = Enable,
        MakeVisibleToLaunchContext = Show,
        ListViewSelectionChanged = Visibility + 1,
        AddingFilenames,
        DelayValue,
        SecondsValueArray,
        EditedClass1PriValue,
        OperationComplete,
        TestComplete,
        SetRssi
    }
}
