using System;
using System.Data.Common;
using System.Windows.Forms;
using Classic.Config;
using Classic.ConfigurationControl.DGP;
using Classic.ConfigurationControl.GUI;
using ZalvaRel.Configuration;

namespace Classic.ConfigurationControl.GUI
{
    /// <summary>
    /// Class to be used in the model viewpresenter pattern.
    /// </summary>
    public class ConfigPresenter : IDisposable
    {
        /// <summary>
        /// Services supporting the View 
        /// </summary>
        private IConfigService mConfigService;

        /// <summary>
        /// View for managing the treeview using the MVP pattern
        /// </summary>
        private IConfigView mConfigView;

        /// <summary>
        /// Builds the service on the device context and joins it to the view: the service fills the
        /// view through the view's callbacks, the view's events reach the service.
        /// </summary>
        public ConfigPresenter(UdPluginApi.Framework.IUdContext context, IConfigView view, IConfigServiceExtra configServiceExtra, bool readOnly)
        {
            mConfigView = view;
            mConfigService = new ConfigService(context, configServiceExtra, readOnly);
            mConfigService.PropertyDataSet = view.PropertyGridData;
            mConfigService.RefreshPropertyEditor = view.RefreshPropertyEditor;
            mConfigService.OnSelectedDeviceChangeCaption = view.SelectedDeviceCaptionChange;
            mConfigService.OnExtraGridEditorNeed = view.AddPropertyGridEditor;
            mConfigService.OnRefreshPropertyGridEditor = view.RefreshPropertyGridEditor;
            mConfigService.OnRemoveExtraEditor = view.RemoveExtraPropertyGridEditors;
            mConfigService.AddToolStripItems = view.AddToolStripItems;
            mConfigService.AddToolbarToPropertyGrid = view.AddToolbarToPropertyGrid;
            mConfigService.ConfigurationChanged = view.OnConfigurationChanged;
            mConfigService.DeviceListControl = view.DeviceListControl;
            mConfigService.Initialize();

            view.ImageList = mConfigService.ImageList;
            view.EntityTree = mConfigService.TreeNodes;
            view.AfterEntitySelect += mTreeView_AfterSelect;
            view.DataGridValueChanged += mPropertyGrid_PropertyValueChange;
            view.ExtraDetailsDataGridValueChanged += mDataGrid_PropertyValueChange;
        }

        /// <summary>
        /// Event business logic
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="e">Event details</param>
        private void mDataGrid_PropertyValueChange(object sender, PropertyValueChangedEventArgs e)
        {
            // The grid event is passed on together with its sender, so the service can tell which
            // extra grid changed.
            mConfigService.ExtraDetailsDataGridValueChanged(sender, e);
        }

        /// <summary>
        /// Based MVP Fomr Service
        /// </summary>
        public IConfigService ConfigService
        {
            get { return mConfigService; }
        }

        /// <summary>
        /// Basic event business logic
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="e">Event details</param>
        private void mPropertyGrid_PropertyValueChange(object sender, PropertyValueChangedEventArgs e)
        {
            mConfigService.DataGridValueChanged(e);
        }

        /// <summary> 
        /// Event business logic
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="e">Event details</param>
        private void mTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // The view's delegates are copied to the service on each selection, before
            // AfterEntitySelect uses them.
            mConfigService.GetSelectedEntityData = mConfigView.SelectedEntityData;
            mConfigService.GetAllEntityData = mConfigView.AllEntityData;
            mConfigService.GetAllTreeNodeData = mConfigView.AllTreeNodeData;
            mConfigService.SelectEntityData = mConfigView.SelectEntityData;
            mConfigService.SelectSettingData = mConfigView.SelectSettingData;
            mConfigService.AfterEntitySelect();
        }

        /// <summary>
        /// Destroy class
        /// </summary>
        public void Dispose()
        {
            // Only the service is disposed; the view is not disposed here.
            mConfigService.Dispose();
        }
    }
}
