namespace SYTELOR.ConfigurationControl.GUI
{
    using ZalvaRel.Configuration;

    // The constructor of ConfigPresenter, which ConfigPresenter.cs lacks (023's PanelDevice calls it), joined from the
    // other families' presenters (025's ConfigPresenter): the service fills the view through the view's callbacks, the
    // view's events reach the service.
    public partial class ConfigPresenter
    {
        public ConfigPresenter(UdPluginApi.Framework.IUdContext context, IConfigView view, bool readOnly)
        {
            configView = view;
            configService = new DeviceConfigService(context, !readOnly);
            configService.PropertyDataSet = view.PropertyGridData;
            configService.RefreshPropertyEditor = view.RefreshPropertyEditor;
            configService.OnSelectedDeviceChangeCaption = view.SelectedDeviceCaptionChange;
            configService.OnExtraGridEditorNeed = view.AddPropertyGridEditor;
            configService.OnRefreshPropertyGridEditor = view.RefreshPropertyGridEditor;
            configService.OnRemoveExtraEditor = view.RemoveExtraPropertyGridEditors;
            configService.AddToolStripItems = view.AddToolStripItems;
            configService.AddToolbarToPropertyGrid = view.AddToolbarToPropertyGrid;
            configService.ConfigurationChanged = view.OnConfigurationChanged;
            configService.ShowApplicationMainScreen = view.ShowApplicationMainScreen;
            configService.DeviceListControl = view.DeviceListControl;
            configService.Initialize();

            view.ImageList = configService.ImageList;
            view.EntityTree = configService.TreeNodes;
            view.AfterEntitySelect += ConfigTree_AfterSelect;
            view.DataGridValueChanged += PropertyGrid_PropertyValueChanged;
            view.ExtraDetailsDataGridValueChanged += configService.ExtraDetailsDataGridValueChanged;
        }
    }
}
