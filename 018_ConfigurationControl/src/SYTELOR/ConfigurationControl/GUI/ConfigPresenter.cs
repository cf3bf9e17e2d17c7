/*
 * Connects a configuration view to a configuration service. Tree selections, property-grid edits,
 * device selection and validation requests are all forwarded to the service. On each tree
 * selection the service first receives the view's current data accessors, then AfterEntitySelect
 * runs.
 */
namespace SYTELOR.ConfigurationControl.GUI
{
    using System;
    using System.Windows.Forms;
    using ZalvaRel.Configuration;

    public partial class ConfigPresenter : IDisposable
    {
        private readonly IConfigView configView;
        private readonly IConfigService configService;

        public string VerifyConfiguration(string devTypeToCheck)
        {
            // Throws InvalidCastException unless the service is a DeviceConfigService.
            return ((DeviceConfigService)(object)configService).ValidateDeviceSettings(devTypeToCheck);
        }

        public void SelectDevice(params object[] args)
        {
            configService.SelectDevice(args);
        }

        private void ConfigTree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // These five assignments must precede AfterEntitySelect so it works on the view's
            // current data, not on accessors from an earlier selection.
            configService.GetSelectedEntityData = configView.SelectedEntityData;
            configService.GetAllEntityData = configView.AllEntityData;
            configService.GetAllTreeNodeData = configView.AllTreeNodeData;
            configService.SelectEntityData = configView.SelectEntityData;
            configService.SelectSettingData = configView.SelectSettingData;
            configService.AfterEntitySelect();
        }

        public void Dispose()
        {
            // Disposing the presenter also disposes the service it holds.
            configService.Dispose();
        }

        private void PropertyGrid_PropertyValueChanged(object sender, PropertyValueChangedEventArgs e)
        {
            configService.DataGridValueChanged(e);
        }
    }
}
