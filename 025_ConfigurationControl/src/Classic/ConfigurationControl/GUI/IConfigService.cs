/*
 * Declares two contracts for configuration editing. IConfigServiceExtra is a set of hooks for
 * type-specific rules: value checks after property edits, extra grids, extra reports, delete and
 * add guards, and post-add work. IConfigService is a disposable service behind a device tree and
 * property grid. It supplies tree nodes and images, takes the device list box, and exchanges
 * behaviour through settable delegate properties for refreshing editors, captions, toolbars,
 * selection and configuration-change notices. Initialize and VerifyConfiguration are its standard
 * operations.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Classic.Config;
using Classic.Utilities;
using UdPluginApi.Events;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using ZalvaRel.CustomReports;
using ZalvaRel.IoC;

namespace Classic.ConfigurationControl.GUI
{
    /// <summary>
    /// Outcome of BeforeItemDelete; any value other than deleted tells the caller the related items
    /// were not removed.
    /// </summary>
    public enum RelatedItemService { notFound, deleted, canceled };
    public interface IConfigServiceExtra
    {
        /// <summary>
        /// Returns the TypeEditorClass that the implementation built from the given command, type
        /// maker, panel id and parsers.
        /// </summary>
        TypeEditorClass Initialize(IDbCommand dbCommandParam,
            TypeMaker typeMakerParam,
            int panelIdParam,
            XmlPropertyParser propParserParam,
            XmlLocationParser deviceLocationParam);

        /// <summary>
        /// newValue is passed by ref so the check can replace the edited value, not only accept or
        /// reject it through the returned bool.
        /// </summary>
        bool AfterPropValueChangedExtraCheck(PropertySpecDescriptor propertyDescryptor, ref object newValue, int selectedCount, string devType);

        void ExtraGridsSpecialService(string deviceType, AddPropertyEditorDelegate addPropEditorFun, int deviceId);

        List<ExtraReportDelegate> GetExtraReportsData();

        RelatedItemService BeforeItemDelete(ICollection<int> selectedDevices, TTreeDeviceData slectedEntityNodeData, ATS1000DeviceTreeDef entityTree);

        /// <summary>
        /// Returns the locations available for a new item, keyed by string, and hands back through
        /// getNameFun the function to use for naming the new item; getAll asks for every location.
        /// </summary>
        Dictionary<string, DeviceLocation> BeforeAddNewAtlocation( TTreeDeviceData slectedEntityNodeData, int panelId, bool getAll,
                                                                  ATS1000DeviceTreeDef entityTree, out GetNewItemNameDelegate getNameFun);

        /// <summary>
        /// Returns true when the selected devices of this type must not be deleted.
        /// </summary>
        bool DeleteForbiden( string deviceType, IEnumerable<DeviceItemData> selectedDevicesData);

        void ExceptionalRules(PropertySpec propSpec, object oldValue, ArrayList keyList);

        IUdCustomReportsProvider GetUserReportProvider(IUdContext context);

        string VerifyConfiguration(string devTypeToCheck);

        void AfterDeviceAdded(TTreeDeviceData deviceData, List<int> itemAddedIds, int extraData);
    }

    /// <summary>
    /// Disposable, so the owner must dispose it when the editor closes.
    /// </summary>
    public interface IConfigService : IDisposable
    {
        #region entity tree 

        ImageList ImageList { get; }

        TreeNode[] TreeNodes { get; }
        #endregion

        #region property grid service

        /// <summary>
        /// Write-only: the service receives the list box and keeps its own reference.
        /// </summary>
        ListBox DeviceListControl { set; }

        void AfterEntitySelect();

        /// <summary>
        /// Settable callbacks like this one let the host and the service swap behaviour without
        /// either holding the other's concrete type.
        /// </summary>
        Action<object, bool> PropertyDataSet { set; get; }

        void DataGridValueChanged(PropertyValueChangedEventArgs e);

        void ExtraDetailsDataGridValueChanged(object s, PropertyValueChangedEventArgs e);

        Action RefreshPropertyEditor { set; get; }

        Action<string> OnSelectedDeviceChangeCaption { set; get; }

        AddPropertyEditorDelegate OnExtraGridEditorNeed { set; get; }


        RefreshPropertyEditorDelegate OnRefreshPropertyGridEditor { get; set; }

        Action OnRemoveExtraEditor { get; set; }

        ToolStripItemsDelagate AddToolStripItems { get; set; }

        ToolStripItemsDelagate AddToolbarToPropertyGrid { get; set; }

        #endregion

        #region data exchange
        TTreeDeviceData GetSelectedEntityData { set; get; }

        List<TTreeDeviceData> GetAllEntityData { set; get; }


        Action<string> SelectEntityData { set; get; }

        Action<string> SelectSettingData { set; get; }
        #endregion

        #region standard operation

        void Initialize();

        string VerifyConfiguration();

        Action<EventUdConfigurationChanged> ConfigurationChanged { get; set; }
        #endregion

        List<TreeNode> GetAllTreeNodeData { get; set; }

        Func<bool> ShowApplicationMainScreen { set; get; }
    }
}
