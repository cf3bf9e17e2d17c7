/*
 * Extension contract that lets a device family hook into generic configuration editing: setup with
 * database, type and XML parsers; checks on property changes; extra grids and reports; and guards
 * around adding and deleting items. RelatedItemService reports how a delete request for related
 * items ended.
 */
using System.Collections.Generic;
using System.Data;
using EvteTix.Utilities;
using UdPluginApi.Framework;
using ZalvaRel.Configuration;
using ZalvaRel.CustomReports;

namespace EvteTix.ConfigurationControl
{
    public interface IConfigServiceExtra
    {
        TypeEditorClass Initialize(IDbCommand dbCommandParam, TypeMaker typeMakerParam, 
                                   int panelIdParam, XmlPropertyParser propParserParam,
                                   XmlLocationParser deviceLocationParam);
        /// <summary>
        /// Returns a bool, and newValue is passed by ref, so an implementer may replace the value
        /// the user entered before it is applied.
        /// </summary>
        bool AfterPropValueChangedExtraCheck(PropertySpecDescriptor propertyDescryptor,
                                             ref object newValue,
                                             IList<long> selected, string devType);
        void ExtraGridsSpecialService(string deviceType, AddPropertyEditorDelegate addPropEditorFun, int deviceId);
        List<ExtraReportDelegate> GetExtraReportsData();
        /// <summary>
        /// Because flexibleItems is a params array, callers may pass none, and implementers must
        /// handle an empty array.
        /// </summary>
        RelatedItemService BeforeItemDelete(ICollection<int> selectedDevices, TTreeDeviceData slectedEntityNodeData, ATS1000DeviceTreeDef entityTree, params ATSDevices[] flexibleItems);
        /// <summary>
        /// Implementers must assign getNameFun on every return path, as C# requires for out
        /// parameters.
        /// </summary>
        Dictionary<string, DeviceLocation> BeforeAddNewAtlocation(TTreeDeviceData slectedEntityNodeData, int panelId, bool getAll, ATS1000DeviceTreeDef entityTree, out GetNewItemNameDelegate getNameFun);
        bool DeleteForbiden(string deviceType, IEnumerable<DeviceItemData> selectedDevicesData);
        void ExceptionalRules(PropertySpec propSpec, object oldValue, IList<long> keyList);
        IUdCustomReportsProvider GetUserReportProvider(IUdContext context);
        string VerifyConfiguration();
        void AfterDeviceAdded(TTreeDeviceData deviceData, List<int> itemAddedIds, int extraData, int maxExtra);
    }

    /// <summary>
    /// Implicit values: notFound 0, deleted 1, canceled 2, so a default value reads as notFound.
    /// </summary>
    public enum RelatedItemService
    {
        notFound,
        deleted,
        canceled
    }
}
