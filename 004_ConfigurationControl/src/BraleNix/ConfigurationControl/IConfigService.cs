// Joined from EvteTix 012 (IConfigService.cs) into the BraleNix family: its device hooks are AtsDeviceConfigurator's (IDeviceConfigurator).
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using UdPluginApi.Events;
using ZalvaRel.Configuration;
using ZalvaRel.CustomReports;
using UdPluginApi.Framework;
using BraleNix.Utilities;

namespace BraleNix.ConfigurationControl
{
    /// <summary>
    /// Host-facing contract. Most members are delegates that the host assigns, and calling one
    /// before assignment throws NullReferenceException.
    /// </summary>
    public partial interface IConfigService : IDisposable
    {
        ImageList ImageList { get; }
        TreeNode[] TreeNodes { get; }
        void AfterEntitySelect();
        /// <summary>
        /// Called with the selected object and a flag after property data is set.
        /// </summary>
        Action<object, bool> PropertyDataSet { get; set; }
        ListBox DeviceListControl { set; }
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
        /// <summary>
        /// Returns a string describing the verification result.
        /// </summary>
        string VerifyConfiguration();
        Action<EventUdConfigurationChanged> ConfigurationChanged { get; set; }
        List<TreeNode> GetAllTreeNodeData { get; set; }
        Func<bool> ShowApplicationMainScreen { get; set; }

    }
}
