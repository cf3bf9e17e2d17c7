/*
 * Forwards grid and tree events from the view to the config service and exposes that service.
 * Disposing the presenter disposes the service but not the view.
 */
using System;
using System.Windows.Forms;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;

namespace IXRIREL.ConfigurationControl
{
    public partial class ConfigPresenter : IDisposable
    {
        private IConfigService elem;
        private IConfigView view;

        private void MetadataDataGrid_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            // The sender goes on to the service here, unlike the other grid handler.
            elem.ExtraDetailsDataGridValueChanged(s, e);
        }

        public IConfigService ConfigService
        {
            get { return elem; }
        }

        private void PropertiesTreeViewList_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            elem.DataGridValueChanged(e);
        }

        private void PropertiesTreeViewList_AfterSelect(object s, TreeViewEventArgs e)
        {
            // The view's selection state is copied into the service before AfterEntitySelect runs,
            // so the service works from the current selection.
            elem.GetSelectedEntityData = view.SelectedEntityData;
            elem.GetAllEntityData = view.AllEntityData;
            elem.GetAllTreeNodeData = view.AllTreeNodeData;
            elem.SelectEntityData = view.SelectEntityData;
            elem.SelectSettingData = view.SelectSettingData;
            elem.AfterEntitySelect();
        }

        public void Dispose()
        {
            if (elem != null)
            {
                elem.Dispose();
            }
        }
    }
}
