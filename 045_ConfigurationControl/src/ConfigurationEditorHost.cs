/*
 * Opens the schedule picker and deletes plugin configuration entries, using only the dependencies
 * handed in at construction. ShowEditor builds a DeviceScheduleBuilder from them and shows a modal
 * SchedulePickerForm with its item list, the preselected id and a resolver bound to the builder's
 * GetSchedules. DeleteItems asks for confirmation, runs a delete statement and removes the panel
 * device entry for each id, then reports the processed ids through the configurationChanged
 * callback.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using IXRIREL.Config;
using UdPluginApi.Events;
using ZalvaRel.Configuration;

internal sealed class ConfigurationEditorHost
{
    private readonly UdPluginApi.Utilities.IUdFailureLog failureLog;

    private readonly IDbCommand command;

    private readonly TypeMaker typeMaker;

    private readonly int pluginCode;

    private readonly XmlPropertyParser propertyParser;

    private readonly TypeEditorClass typeEditor;

    private readonly Action<EventUdConfigurationChanged> configurationChanged;

    internal ConfigurationEditorHost(UdPluginApi.Utilities.IUdFailureLog failureLog, IDbCommand command, TypeMaker typeMaker, int pluginCode, XmlPropertyParser propertyParser, TypeEditorClass typeEditor, Action<EventUdConfigurationChanged> configurationChanged)
    {
        this.failureLog = failureLog;
        this.command = command;
        this.typeMaker = typeMaker;
        this.pluginCode = pluginCode;
        this.propertyParser = propertyParser;
        this.typeEditor = typeEditor;
        this.configurationChanged = configurationChanged;
    }

    internal void ShowEditor(int selectedId)
    {
        // A new builder is made on every call, and ShowDialog keeps this method waiting until the
        // form closes.
        DeviceScheduleBuilder dialogInstance = new DeviceScheduleBuilder(failureLog, command, typeMaker, pluginCode, propertyParser, typeEditor);
        new SchedulePickerForm(dialogInstance.GetItemList(), selectedId, new EntryListResolver(dialogInstance.GetSchedules))
        {
            StartPosition = FormStartPosition.CenterParent
        }.ShowDialog();
    }

    internal void DeleteItems(System.Collections.Generic.ICollection<int> ids)
    {
        // Only Cancel stops here; with OKCancel the only other result is OK, so that answer goes
        // on to delete.
        if (MessageBox.Show(null, CultureResources.GetString("ConfirmDelete.mesg"), CultureResources.GetString("ConfirmDelete.title"), MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1) == DialogResult.Cancel)
        {
            return;
        }
        List<int> list = new List<int>();
        foreach (int current in ids)
        {
            list.Add(current);
            // The statement is the localized delete text, then the id in brackets, then the plugin
            // code; for id 7 and plugin code 3 it ends in [7] WHERE [PD_cPluginCode] = 3.
            string cmd = string.Format("{0} [{1}] WHERE [PD_cPluginCode] = {2}", CultureResources.GetString("delete.plugin_configs"), current, pluginCode);

            DBMgr.ModifyData(command, cmd);
            PanelDeviceSql.DeleteDeviceEntry(pluginCode, "IXRIREL.ConfigurationControl.Controllers", current, command);
        }

        // Copied to a local so the null check and the call use the same delegate; with no callback
        // the deletes still happen but nobody is told.
        Action<EventUdConfigurationChanged> action = configurationChanged;
        if (action == null)
        {
            return;
        }

        // An empty ids collection still reaches here and reports an empty list.
        action(new EventUdConfigurationChanged(CultureResources.GetString("Controllers.Text"), new List<int>(list), 201, pluginCode));
    }
}
