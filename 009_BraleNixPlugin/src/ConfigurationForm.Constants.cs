// ConfigurationForm's halves that no file of the tree holds, written from its own lines: the panel
// kinds it is opened for, and the resource names of its controls (the form designer's names, as
// ApplyResources and the combo box's item keys take them).
internal sealed partial class ConfigurationForm
{
    internal enum DialogMode
    {
        ATS,
        KXT,
        NoRelay
    }

    private static class Constants
    {
        internal const string relayCheckBoxName = "relayCheckBox";
        internal const string ndeCheckBoxName = "ndeCheckBox";
        internal const string okButtonName = "okButton";
        internal const string cancelButtonName = "cancelButton";
        internal const string settingsLabelName = "panelMonitorngTaskSetting";
        internal const string deadStateSettingsComboName = "deadStateMonitoringSettingComboBox";
        internal const string itemsNoMonitoring = "deadStateMonitoringSettingComboBox.Items";
        internal const string itemsStopPanelDevice = "deadStateMonitoringSettingComboBox.Items1";
        internal const string itemsTurnstilePortControllerATS = "deadStateMonitoringSettingComboBox.Items2";
        internal const string thedeadStateMonitoringSettingsDialogName = "$this";
    }
}
