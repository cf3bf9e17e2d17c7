// Types the configuration editors name that exist in no part of the tree, written from their
// callers in their plainest form (only the members the callers use).
using System.Collections.Generic;

/// <summary>
/// The result of removing a device from the configuration tree (DeviceConfigurator.Process,
/// RemoveDevice, DeleteDevice; DeviceConfigService's remove checks).
/// </summary>
internal enum DeviceTreeNode
{
    None,
    Removed,
    Cancelled,
    TheDeviceCantBeRemoved
}

/// <summary>
/// What the property grid does with an edited value (DeviceConfigService.ConfirmExtraGridChange).
/// </summary>
internal enum ConfigPropertyState
{
    Commit,
    CommitLostFLag,
    ContinueEditing
}

/// <summary>
/// The view a schedule is built for (ScheduleBuilder.GetScheduleForMode, ScheduleForm).
/// </summary>
internal enum ScheduleContext
{
    Week,
    eCalendar
}

/// <summary>
/// One entry of a day's schedule (ScheduleBuilder): its minutes, day, title, note, alert and
/// extra text, set through the Set* calls the builder makes.
/// </summary>
internal sealed class ScheduleItem
{
    public int Minutes { get; private set; }
    public System.DayOfWeek Day { get; private set; }
    public string Title { get; private set; }
    public string Note { get; private set; }
    public bool HasAlert { get; private set; }
    public string AlertText { get; private set; }
    public bool IsExtra { get; private set; }
    public string Extra { get; private set; }

    public void SetMinutes(int minutes) => Minutes = minutes;
    public void SetDay(System.DayOfWeek day) => Day = day;
    public void SetTitle(string title) => Title = title;
    public void SetNote(string note) => Note = note;
    public void SetHasAlert(bool hasAlert) => HasAlert = hasAlert;
    public void SetAlertText(string alertText) => AlertText = alertText;
    public void SetIsExtra(bool isExtra) => IsExtra = isExtra;
    public void SetExtra(string extra) => Extra = extra;
}

/// <summary>
/// A port of an extender panel (ListValueEditor reads them from VMUTableDef: panel, ordinal,
/// name); ConfigPropertyForm captions a row with it and matches labels by its ordinal.
/// </summary>
internal sealed class PortLabel
{
    public readonly int panelId;
    public readonly int ordinal;
    public readonly string name;

    public PortLabel(int panelId, int ordinal, string name)
    {
        this.panelId = panelId;
        this.ordinal = ordinal;
        this.name = name;
    }

    public override string ToString() => name;
}

/// <summary>
/// The kind of a DGP (its dgptype in tbldgposition, DeviceDataAccess.GetPanelModel) and the page
/// the DGP property grid shows (DgpPropertyGridController, DevicePropertyDialog.PanelKind). The
/// numbers are not in the tree: the members are numbered in the order the callers name them.
/// </summary>
internal enum DgpPageKind
{
    Standard,
    Wireless,
    Repeater,
    Extended,
    Network,
    DoorController,
    TwoDoorController,
    FourDoorController,
    ByLocation,
    DGPMainBoard,
    DGPSensors,
    DGPMacroLogic,
    DGPNetwork,
    DGPSchedules,
    DGPLights,
    DGPHardwareState,
    DGPControllerExpansion
}
