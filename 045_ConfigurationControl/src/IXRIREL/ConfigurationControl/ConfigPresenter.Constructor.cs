// The constructor half of ConfigPresenter, which the part lacks; joined from the EvteTix
// configuration control (012 ConfigPresenter), whose service and view interfaces are the same.
using System.Collections.Generic;
using UdPluginApi.Framework;
using ZalvaRel.Configuration;

namespace IXRIREL.ConfigurationControl
{
    public partial class ConfigPresenter
    {
        /// <summary>
        /// Creates the config service of the device, joins it to the view and fills the view's tree.
        /// </summary>
        public ConfigPresenter(IUdContext context, IConfigView view, IConfigServiceExtra configServiceExtra, bool readOnly, Dictionary<string, List<int>> selectedDevicesIndexes)
        {
            this.view = view;
            elem = new ConfigService(context, configServiceExtra, readOnly, selectedDevicesIndexes);
            elem.PropertyDataSet = view.PropertyGridData;
            elem.RefreshPropertyEditor = view.RefreshPropertyEditor;
            elem.OnSelectedDeviceChangeCaption = view.SelectedDeviceCaptionChange;
            elem.OnExtraGridEditorNeed = view.AddPropertyGridEditor;
            elem.OnRefreshPropertyGridEditor = view.RefreshPropertyGridEditor;
            elem.OnRemoveExtraEditor = view.RemoveExtraPropertyGridEditors;
            elem.AddToolStripItems = view.AddToolStripItems;
            elem.AddToolbarToPropertyGrid = view.AddToolbarToPropertyGrid;
            elem.ConfigurationChanged = view.OnConfigurationChanged;
            elem.ShowApplicationMainScreen = view.ShowApplicationMainScreen;
            elem.DeviceListControl = view.DeviceListControl;
            elem.Initialize();

            view.ImageList = elem.ImageList;
            view.EntityTree = elem.TreeNodes;
            view.AfterEntitySelect += PropertiesTreeViewList_AfterSelect;
            view.DataGridValueChanged += PropertiesTreeViewList_PropertyValueChanged;
            view.ExtraDetailsDataGridValueChanged += MetadataDataGrid_PropertyValueChanged;
        }
    }
}
