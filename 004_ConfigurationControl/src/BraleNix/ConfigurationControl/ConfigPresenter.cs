// Joined from EvteTix 012 (ConfigPresenter.cs) into the BraleNix family, with the constructor the device class (009
// DevicePlugin) calls: its device hooks are AtsDeviceConfigurator's (IDeviceConfigurator).
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using UdPluginApi.Framework;
using ZalvaRel.Configuration;

namespace BraleNix.ConfigurationControl
{
    /// <summary>
    /// Passes settings-view events to the config service, which this presenter owns and disposes.
    /// </summary>
    public class ConfigPresenter : IDisposable
    {
        private IConfigService _configService;
        private IConfigView _configView;

        /// <summary>
        /// Creates the config service of the device, joins it to the view and fills the view's tree.
        /// </summary>
        public ConfigPresenter(IUdContext context, IConfigView view, bool readOnly, Action<int, Action> convertDgps, Dictionary<string, List<int>> selectedDevicesIndexes)
        {
            _configView = view;
            // BraleNix's device hooks: the configurator hands a door controller's class change to
            // the device class's DGP conversion.
            AtsDeviceConfigurator configurator = new AtsDeviceConfigurator(context);
            configurator.SetDoorControllerHandler(convertDgps);
            _configService = new ConfigService(context, configurator, readOnly, selectedDevicesIndexes);
            _configService.PropertyDataSet = view.PropertyGridData;
            _configService.RefreshPropertyEditor = view.RefreshPropertyEditor;
            _configService.OnSelectedDeviceChangeCaption = view.SelectedDeviceCaptionChange;
            _configService.OnExtraGridEditorNeed = view.AddPropertyGridEditor;
            _configService.OnRefreshPropertyGridEditor = view.RefreshPropertyGridEditor;
            _configService.OnRemoveExtraEditor = view.RemoveExtraPropertyGridEditors;
            _configService.AddToolStripItems = view.AddToolStripItems;
            _configService.AddToolbarToPropertyGrid = view.AddToolbarToPropertyGrid;
            _configService.ConfigurationChanged = view.OnConfigurationChanged;
            _configService.ShowApplicationMainScreen = view.ShowApplicationMainScreen;
            _configService.DeviceListControl = view.DeviceListControl;
            _configService.Initialize();

            view.ImageList = _configService.ImageList;
            view.EntityTree = _configService.TreeNodes;
            view.AfterEntitySelect += TreeViewAfterSelect;
            view.DataGridValueChanged += CellValueChanged;
            view.ExtraDetailsDataGridValueChanged += CellSelectionChanged;
        }

        private void CellSelectionChanged(object sender, PropertyValueChangedEventArgs e)
        {
            _configService.ExtraDetailsDataGridValueChanged (sender, e);
        }

        public IConfigService ConfigService
        {
            get { return _configService; }
        }

        private void CellValueChanged(object sender, PropertyValueChangedEventArgs e)
        {
            _configService.DataGridValueChanged (e);
        }

        private void TreeViewAfterSelect(object sender, TreeViewEventArgs e)
        {
            // The view's data accessors are given to the service again on every selection, before
            // AfterEntitySelect runs, so the service always reads the current view.
            _configService.GetSelectedEntityData = _configView.SelectedEntityData;
            _configService.GetAllEntityData = _configView.AllEntityData;
            _configService.GetAllTreeNodeData = _configView.AllTreeNodeData;
            _configService.SelectEntityData = _configView.SelectEntityData;
            _configService.SelectSettingData = _configView.SelectSettingData;
            _configService.AfterEntitySelect ();
        }

        void IDisposable.Dispose()
        {
            // Interlocked.Exchange swaps the field to null first, so a second Dispose call finds
            // null and the service is disposed only once.
            var discarded = System.Threading.Interlocked.Exchange (ref _configService, null);
            if (discarded != null) {
                discarded.Dispose ();
            }
            GC.SuppressFinalize (this);
        }
    }
}
