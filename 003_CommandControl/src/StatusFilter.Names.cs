// The names the CDC view (CDCCommandControlView) calls StatusFilter's and DeviceMenuItem's members
// by, each over the member of the same signature and use.
using System.Collections.Generic;
using System.Windows.Forms;
using BraleNix.Utilities;

internal sealed partial class StatusFilter
{
    internal ViewMode2 ro() { return GetSelectedItem(); }
    internal ToolStripCheckList rm() { return GetCheckList(); }
    internal LocationItemData[] rn() { return GetSelectedLocations(); }
    /// <summary>The first index of the range (the filter's first number box).</summary>
    internal int? rq() { return GetPhoneNumber(); }
    /// <summary>The last index of the range (the filter's second number box).</summary>
    internal int? rp() { return GetPin(); }
    internal void rm(int? value) { SetPhoneNumber(value); }
    internal void rl(int? value) { SetPin(value); }
    internal void rm(bool value) { SetComboEnabled(value); }
    internal void rn(bool value) { SetInputsEnabled(value); }
    internal void rl(bool value) { SetLocationVisible(value); }
    internal void rl(List<DeviceMenuItem> items) { SetComboListItems(items); }
    internal void rl(object[] items) { SetComboItems(items); }
}

internal sealed partial class DeviceMenuItem
{
    internal int bss() { return GetNumber(); }
}

/// <summary>
/// The version check of a CDC controller: the message id its completed reply carries.
/// </summary>
internal static class CheckVersionCommand
{
    internal const string GetStatusCompleteMessageID = "GetStatusComplete";
}
