/*
 * Declares the contracts between the configuration screen and its device-specific logic.
 * IConfigService is the UI-facing side: it exposes tree nodes, an image list and the device list
 * box. Many of its members are settable callbacks, so whoever holds the service can supply
 * handlers for editor refreshes, toolbar items, entity selection and configuration changes.
 * IConfigServiceExtra groups hooks for initialization, property changes, deletes, additions,
 * reports and verification. Small enums name delete outcomes, protocol codes and wireless DGP
 * types.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using IXRIREL.Config;
using IXRIREL.Utilities;
using UdPluginApi.Events;
using ZalvaRel.Configuration;

namespace IXRIREL.ConfigurationControl
{
    public interface IConfigService : IDisposable
    {
        ImageList ImageList { get; }
        TreeNode[] TreeNodes { get; }
        /// <summary>
        /// Write-only, so the service can receive the list box but cannot hand it back.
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
        /// <summary>
        /// These three are settable data properties holding entity and tree data rather than
        /// methods, despite their Get prefix.
        /// </summary>
        TTreeDeviceData GetSelectedEntityData { get; set; }
        List<TTreeDeviceData> GetAllEntityData { get; set; }
        Action<string> SelectEntityData { get; set; }
        Action<string> SelectSettingData { get; set; }
        void Initialize();
        string VerifyConfiguration();
        Action<EventUdConfigurationChanged> ConfigurationChanged { get; set; }
        List<TreeNode> GetAllTreeNodeData { get; set; }
        Func<bool> ShowApplicationMainScreen { get; set; }
    }

    public interface IConfigServiceExtra
    {
        TypeEditorClass Initialize(IDbCommand dbCommandParam, TypeMaker typeMakerParam, int panelIdParam, XmlPropertyParser propParserParam, XmlLocationParser deviceLocationParam);
        /// <summary>
        /// newValue is passed by ref, so an implementation can replace the value that will be
        /// applied.
        /// </summary>
        bool AfterPropValueChangedExtraCheck(PropertySpecDescriptor propertyDescryptor, ref object newValue, IList<long> selected, string devType);
        void ExtraGridsSpecialService(string deviceType, AddPropertyEditorDelegate addPropEditorFun, int deviceId);
        List<ExtraReportDelegate> GetExtraReportsData();
        RelatedItemService BeforeItemDelete(ICollection<int> selectedDevices, TTreeDeviceData slectedEntityNodeData,ATS1000DeviceTreeDef entityTree);
        /// <summary>
        /// getNameFun is an out parameter, so every implementation must assign a name generator
        /// before returning, along with the location map keyed by string.
        /// </summary>
        Dictionary<string, DeviceLocation> BeforeAddNewAtlocation(TTreeDeviceData slectedEntityNodeData, int panelId, bool getAll,
            ATS1000DeviceTreeDef entityTree, out GetNewItemNameDelegate getNameFun);
        bool DeleteForbiden(string deviceType, IEnumerable<DeviceItemData> selectedDevicesData);
        void ExceptionalRules(PropertySpec propSpec, object oldValue, IList<long> keyList);
        ZalvaRel.CustomReports.IUdCustomReportsProvider GetUserReportProvider(UdPluginApi.Framework.IUdContext context);
        string VerifyConfiguration();
        void AfterDeviceAdded(TTreeDeviceData deviceData, List<int> itemAddedIds, int extraData);
        /// <summary>
        /// The tree's "advancedMode" menu action (ConfigService calls it; declared nowhere in the
        /// tree).
        /// </summary>
        void AdvancedModeSetter(IDbCommand dbCommand, TTreeDeviceData nodeData, int panelId);

    }

    /// <summary>
    /// Result of handling items related to a delete: nothing found, deleted, or canceled.
    /// </summary>
    public enum RelatedItemService
    {
        notFound,
        deleted,
        canceled
    }

    enum ProtocolCIDTypes
    {
        CID = 1,
        OH_CID = 9,
        SMS_CID = 14,
    }

    enum ProtocolVDSTypes
    {
        VDS = 22
    }

    /// <summary>
    /// These numbers differ from DGPType; for example, WirelessDGP_1235 is 2 while DGPType.DGP1235
    /// is 3. Map between the two by name, not by casting the integer.
    /// </summary>
    enum DGPTypes
    {
        WirelessDGP = 0,
        WirelessDGP_1230 = 1,
        WirelessDGP_1235 = 2,
    }
}
