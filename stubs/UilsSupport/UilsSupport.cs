// Stand-in for the report support namespace UdPluginApi.Framework.UilsSupport, which is not part of
// the sources: the XML tag names of the activity reports, and the report data source. The data
// source has no database of its own here, so it yields no rows; the activity-log cleanup writes the
// rows it deletes itself.
using System;
using System.Collections.Generic;
using System.Data;

namespace UdPluginApi.Framework.UilsSupport
{
    internal static class XmlTags
    {
        internal const string TagReport = "Report";
        internal const string TagDefinitions = "Definitions";
        internal const string TagTitle = "Title";
        internal const string TagSignuture = "Signature";
        internal const string TagReportSignuture = "ActivityReport";
        internal const string TagBody = "Body";
        internal const string TagData = "Data";
        internal const string TagName = "Name";
        internal const string TagHeader = "Header";
        internal const string TagHeaderRow = "HeaderRow";
        internal const string TagRow = "Row";
        internal const string TagId = "Id";
        internal const string TagIdTitle = "IdTitle";
        internal const string TagDate = "Date";
        internal const string TagDateTitle = "DateTitle";
        internal const string TagOperator = "Operator";
        internal const string TagOperatorText = "OperatorTitle";
        internal const string TagPcId = "PcId";
        internal const string TagPcIdText = "PcIdTitle";
        internal const string TagDeviceId = "DeviceId";
        internal const string TagDeviceIdText = "DeviceIdTitle";
        internal const string TagDeviceName = "DeviceName";
        internal const string TagDeviceNameText = "DeviceNameTitle";
        internal const string TagEntityId = "EntityId";
        internal const string TagEntityIdText = "EntityIdTitle";
        internal const string TagIndex = "EntityIndex";
        internal const string TagEntityIndexText = "EntityIndexTitle";
        internal const string TagActivityType = "ActivityType";
        internal const string TagActivityTypeText = "ActivityTypeTitle";
        internal const string TagPlaceName = "SiteName";
        internal const string TagSiteNameText = "SiteNameTitle";
        internal const string TagOwnerName = "CustomerName";
        internal const string TagCustomerNameText = "CustomerNameTitle";
    }

    internal interface IUilsDatabaseReader : IDataRecord, IDisposable
    {
        bool Read();
    }

    internal static class DatabaseGenerator
    {
        internal static IUilsDatabaseReader GetOperatorsActivityBackup(DateTime fromDate, DateTime toDate, int days)
        {
            return null;
        }

        internal static IUilsDatabaseReader GetFilteredActivityHistory(DateTime date, string operatorName, DateTime fromDate, DateTime toDate,
            string filter, string pcId, string deviceName, List<string> operators, List<string> sites)
        {
            return null;
        }
    }
}
