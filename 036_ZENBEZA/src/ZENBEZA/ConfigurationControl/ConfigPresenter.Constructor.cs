// The constructor half of ConfigPresenter, which the part lacks; joined from the other families' presenters (012's,
// 004's), with ZENBEZA's configuration editor service (DeviceConfigService) over its device hooks (DeviceConfigurator).
using System.Collections.Generic;
using UdPluginApi.Framework;
using ZalvaRel.Configuration;

namespace ZENBEZA.ConfigurationControl
{
    public partial class ConfigPresenter
    {
        /// <summary>
        /// Creates the config service of the device, joins it to the view and fills the view's tree.
        /// </summary>
        public ConfigPresenter(IUdContext context, IConfigView view, bool readOnly, Dictionary<string, List<int>> selectedDevicesIndexes)
        {
            _view = view;
            _configData = new DeviceConfigService(context, new DeviceConfigurator(context), readOnly, selectedDevicesIndexes);
            _configData.PropertyDataSet = view.PropertyGridData;
            _configData.RefreshPropertyEditor = view.RefreshPropertyEditor;
            _configData.OnSelectedDeviceChangeCaption = view.SelectedDeviceCaptionChange;
            _configData.OnExtraGridEditorNeed = view.AddPropertyGridEditor;
            _configData.OnRefreshPropertyGridEditor = view.RefreshPropertyGridEditor;
            _configData.OnRemoveExtraEditor = view.RemoveExtraPropertyGridEditors;
            _configData.AddToolStripItems = view.AddToolStripItems;
            _configData.AddToolbarToPropertyGrid = view.AddToolbarToPropertyGrid;
            _configData.ConfigurationChanged = view.OnConfigurationChanged;
            _configData.ShowApplicationMainScreen = view.ShowApplicationMainScreen;
            _configData.DeviceListControl = view.DeviceListControl;
            _configData.Initialize();

            view.ImageList = _configData.ImageList;
            view.EntityTree = _configData.TreeNodes;
            view.AfterEntitySelect += treeViewEntityList_AfterSelect;
            view.DataGridValueChanged += dataGridMain_PropertyValueChanged;
            view.ExtraDetailsDataGridValueChanged += dataGridExtraDetails_PropertyValueChanged;
        }
    }
}
