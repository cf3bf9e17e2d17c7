// Types the part's dialogs and CDC view name that exist in no part of the tree, written from their
// uses (plainest working form, only the members used).
using System.Windows.Forms;
using BraleNix.Utilities;

/// <summary>
/// One line of a sensor list: a line of the failure log (FailureLogForm: its time, text, kind and
/// result) or of the report's RSSI section (CommandControlReporter: number, location, signal).
/// </summary>
internal sealed class SensorRecord
{
    internal readonly string o;
    internal readonly string s;
    internal readonly string a;
    internal readonly bool r0;
    internal readonly bool r1;
    /// <summary>1: an active sensor, 2: an action line, 0: the others.</summary>
    internal readonly int t;

    private readonly int number;
    private readonly WirelessSensorData data;

    internal SensorRecord(EventSubscription subscription, string text)
    {
        o = System.DateTime.Now.ToLongTimeString();
        s = text;
        a = subscription.ToString();
        r1 = subscription == EventSubscription.Tested;
        r0 = subscription == EventSubscription.Active;
        t = subscription == EventSubscription.Active ? 1 : subscription == EventSubscription.Action ? 2 : 0;
    }

    internal SensorRecord(int number, WirelessSensorData data)
    {
        this.number = number;
        this.data = data;
    }

    internal int GetNumber()
    {
        return number;
    }

    internal string GetName()
    {
        return data.Caption ?? string.Empty;
    }

    /// <summary>
    /// The RSSI; empty when the sensor gave none.
    /// </summary>
    internal string GetSignalLevel()
    {
        return data.RSSI.HasValue ? data.RSSI.Value.ToString() : string.Empty;
    }

    /// <summary>
    /// The panel reports no signal quality apart from the RSSI: empty.
    /// </summary>
    internal string GetSignalQuality()
    {
        return string.Empty;
    }
}

/// <summary>
/// Each dialog makes one over itself; it keeps the owner the dialog's actions are run for.
/// </summary>
internal sealed class ActionDispatcher
{
    private readonly Control owner;

    internal ActionDispatcher(Control owner)
    {
        this.owner = owner;
    }
}

/// <summary>
/// Which records the CDC view's lists show.
/// </summary>
internal enum ViewMode2 { None, All, Enabled, RangeMask }

/// <summary>
/// What the CDC command handler asks a controller for (the CDC view sends its device commands as
/// operation 3; the handler's diagnostics are its view's command 1).
/// </summary>
internal enum DeviceRequest { Diagnostics = 1, States = 2, DeviceAction = 3, Version = 4 }

/// <summary>
/// An entry of the CDC view's list-mode selector: the mode and its text (Classic's ModeMenuItem,
/// 024, on ViewMode2).
/// </summary>
internal sealed class ModeMenuItem
{
    private readonly ViewMode2 mode;
    private readonly string text;

    internal ModeMenuItem(ViewMode2 mode, string text)
    {
        this.mode = mode;
        this.text = text;
    }

    internal ViewMode2 GetMode()
    {
        return mode;
    }

    public override string ToString()
    {
        return text;
    }
}
