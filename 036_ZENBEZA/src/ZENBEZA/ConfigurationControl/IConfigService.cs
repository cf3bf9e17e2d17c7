/*
 * Defines the contract a configuration service exposes to its host form. The service supplies tree
 * nodes, images and a device list for display, and offers entry points for selection and grid
 * changes. Settable delegate properties let the service and the host call each other. These
 * callbacks are plain properties, so each one stays null until something assigns it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using UdPluginApi.Events;
using ZalvaRel.Configuration;

namespace ZENBEZA.ConfigurationControl
{
    internal enum DGPTypes
    {
        WirelessDGP = 0,
        WirelessDGP_1230 = 1,
        WirelessDGP_1235 = 2
    }

    /// <summary>
    /// Deriving from IDisposable means any holder of an implementation is expected to dispose it.
    /// </summary>
    public interface IConfigService : IDisposable
    {
        ImageList ImageList { get; }

        TreeNode[] TreeNodes { get; }

        /// <summary>
        /// This property is write-only: the service receives the host's ListBox but offers no
        /// getter, so callers must keep their own reference to it.
        /// </summary>
        ListBox DeviceListControl { set; }

        void AfterEntitySelect();

        Action<object, bool> PropertyDataSet { get; set; }

        void DataGridValueChanged(PropertyValueChangedEventArgs e);

        void ExtraDetailsDataGridValueChanged(object s, PropertyValueChangedEventArgs e);

        Action RefreshPropertyEditor { get; set; }

        Action<string> OnSelectedDeviceChangeCaption { get; set; }

        AddPropertyEditorDelegate OnExtraGridEditorNeed { get; set; }

        RefreshPropertyEditorDelegate OnRefreshPropertyGridEditor { get; set; }

        Action OnRemoveExtraEditor { get; set; }

        ToolStripItemsDelagate AddToolStripItems { get; set; }

        ToolStripItemsDelagate AddToolbarToPropertyGrid { get; set; }

        TTreeDeviceData GetSelectedEntityData { get; set; }

        List<TTreeDeviceData> GetAllEntityData { get; set; }

        Action<string> SelectEntityData { get; set; }

        Action<string> SelectSettingData { get; set; }

        void Initialize();

        string VerifyConfiguration();

        void SelectCDC4Device(params object[] args);

        Action<EventUdConfigurationChanged> ConfigurationChanged { get; set; }

        List<TreeNode> GetAllTreeNodeData { get; set; }

        Func<bool> ShowApplicationMainScreen { get; set; }
    }

    /// <summary>
    /// The values are sparse (0, 3, 8, 9, 14, 25, 26, 36, 41). Casting any other integer gives an
    /// unnamed value rather than an error.
    /// </summary>
    public enum VisualReportDevTypes
    {
        ZonesDev = 0,
        DgpDev = 3,
        PanelDev = 8,
        RasDev = 9,
        OutputDev = 14,
        FobDev = 25,
        CameraDev = 26,
        DoorDev = 36,
        ReaderDev = 41
    }
}
