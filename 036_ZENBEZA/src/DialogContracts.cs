// Types the configuration dialogs name that exist in no part of the tree, written from their
// callers in their plainest form (only the members the callers use).
using System.Data;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using ZENBEZA.Utilities.common;

namespace ZENBEZA.ConfigurationControl
{
    /// <summary>
    /// The culture-resource names of the dialogs' captions (EnumLabelDialog, PageSettingsDialog):
    /// each value is its own name, looked up through CultureResources.
    /// </summary>
    internal static class SelectProcessStepExDef
    {
        internal static class Cols
        {
            internal const string DialogSelectPass = "DialogSelectPass";
            internal const string DialogSelectCP = "DialogSelectCP";
        }
    }

    /// <summary>
    /// The control names and caption of PageSettingsDialog's layout: each value is its own name.
    /// </summary>
    internal static class SelectCPExDef
    {
        internal static class Cols
        {
            internal const string TabPageCP = "TabPageCP";
            internal const string PropertyGridCP = "PropertyGridCP";
            internal const string TabPageDataSet = "TabPageDataSet";
            internal const string PropertyGridDataSet = "PropertyGridDataSet";
            internal const string DialogSelectCP = "DialogSelectCP";
        }
    }
}

/// <summary>
/// The device-settings page (DevicePropertyDialog skips the access limits for it when the panel
/// count is 3). Nothing in the tree opens it; its table is the panel's main data.
/// </summary>
internal sealed class DeviceSettingsDialog : DevicePropertyDialog
{
    internal DeviceSettingsDialog(IUdFailureLog log, int panelId, int rootNodeId, int scheduleId, IDbCommand command, TypeEditorClass typeEditor)
        : base(log, panelId, rootNodeId, scheduleId, command, CDC4Devices.MainData, typeEditor)
    {
    }

    protected override void SaveChanges()
    {
        PersistSelection(SelectedValue);
        DialogResult = System.Windows.Forms.DialogResult.OK;
    }

    /// <summary>
    /// The text of door reader <paramref name="readerIndex"/> of the DGP (DgpPropertyGridController's door-reader page),
    /// written after the other pages' readers (PropertyDialogBase.GetCachedLabel): the DGP's reader names are read once
    /// per cache (key -1 marks it loaded); an unknown reader, or a failed query, gives an empty string.
    /// </summary>
    internal static string BuildGroupText(IDbCommand command, int dgpId, int readerIndex, TypeMaker typeMaker, System.Collections.Generic.Dictionary<int, string> names)
    {
        return AccessModeDialog.GetCachedName(command, "SELECT TypeIndex, Name FROM DGPDoorReaders WHERE DGPMacroLogic_ID = @DGPMacroLogic_ID", dgpId, readerIndex, names);
    }
}

/// <summary>
/// The texts of the assembly's resource table the editors log with. The table is not in the tree:
/// each entry is its name with the format's arguments.
/// </summary>
internal static class Resources
{
    internal static string EditValueCatchFormatLogText => "EditValueCatchFormatLogText {0} {1}";
}

/// <summary>
/// The text a stored procedure gives for an empty result (PageSettingsDialog compares the link
/// place of a comment with it).
/// </summary>
internal static class Constants
{
    internal const string ResultSetNull = "NULL";

    /// <summary>
    /// Parameter names of the function and special-day queries (FunctionDataQueries,
    /// FunctionScheduleBuilder), after the columns the entities name (ID_PANEL, ID_INDEX) and the
    /// function window.
    /// </summary>
    internal static class Fields
    {
        internal const string ID_PANEL = "@ID_PANEL";
        internal const string ID_INDEX = "@ID_INDEX";
        internal const string WINDOW = "@WINDOW";
    }
}
