// The names the compatibility report's checks and page use, which no part holds: written from
// VdsCompatibilityReport and its check items. The style classes are named after their members (the
// report defines no style for them); the labels are the family's culture resources, looked up by name.
using System.Collections.Generic;
using System.Linq;
using EvteTix.Config;

namespace BraleNixAVDSPlugin
{
    /// <summary>
    /// Separators and fillers of the report's groups and cells.
    /// </summary>
    internal static class Constants
    {
        /// <summary>
        /// Between a group and its subgroup or instance.
        /// </summary>
        internal const string GroupSubgroupSeparatorCustomGroup = " ";

        /// <summary>
        /// The filler of an empty cell.
        /// </summary>
        internal const string NonBreakingSpace = "\u00A0";

        /// <summary>
        /// Between a dictionary text's value and name.
        /// </summary>
        internal const string ValuesDictionarySeparator = "|";
    }

    /// <summary>
    /// The report's style classes.
    /// </summary>
    internal static class Css
    {
        internal const string BoldClass = "BoldClass";
        internal const string ItalicClass = "ItalicClass";
        internal const string RowPrint = "RowPrint";
        internal const string BulletGrayPrint = "BulletGrayPrint";
        internal const string BulletGreenPrint = "BulletGreenPrint";
        internal const string BulletNormalPrint = "BulletNormalPrint";
        internal const string BulletOrangePrint = "BulletOrangePrint";
        internal const string BulletRedPrint = "BulletRedPrint";
        internal const string CounterGreenPrint = "CounterGreenPrint";
        internal const string CounterNormalPrint = "CounterNormalPrint";
        internal const string CounterRedPrint = "CounterRedPrint";
        internal const string HeaderDescriptionPrint = "HeaderDescriptionPrint";
        internal const string HeaderGroupPrint = "HeaderGroupPrint";
        internal const string HeaderStatePrint = "HeaderStatePrint";
        internal const string HeaderValuePrint = "HeaderValuePrint";
    }
}

namespace BraleNixAVDSPlugin.CheckCompatibility
{
    /// <summary>
    /// The check items' labels.
    /// </summary>
    internal static class Strings
    {
        internal static string LABEL_CHECK_STATE_MANY_ITEMS_ACTUAL_VALUE_TEMPLATE => CultureResources.GetString("LABEL_CHECK_STATE_MANY_ITEMS_ACTUAL_VALUE_TEMPLATE");
        internal static string LABEL_SQL_MANY_ITEMS_FOR_CHK_COMP_ACTUAL_VALUE_TEMPLATE => CultureResources.GetString("LABEL_SQL_MANY_ITEMS_FOR_CHK_COMP_ACTUAL_VALUE_TEMPLATE");
        internal static string LABEL_SQL_MANY_ITEMS_FOR_CHK_COMP_DESCRIPTION_TEMPLATE => CultureResources.GetString("LABEL_SQL_MANY_ITEMS_FOR_CHK_COMP_DESCRIPTION_TEMPLATE");
        internal static string LABEL_SQL_MANY_ITEMS_FOR_CHK_COMP_EXPECTED_VALUE_TEMPLATE => CultureResources.GetString("LABEL_SQL_MANY_ITEMS_FOR_CHK_COMP_EXPECTED_VALUE_TEMPLATE");
        internal static string LABEL_YES_VALUE => CultureResources.GetString("LABEL_YES_VALUE");
        internal static string LABEL_NO_VALUE => CultureResources.GetString("LABEL_NO_VALUE");
    }

    /// <summary>
    /// The checks of one group are read by one query on the first check's table.
    /// </summary>
    internal static class ItemHelpers
    {
        internal static BaseItemToCheckCompatibility GetFirstItem(IList<BaseItemToCheckCompatibility> items)
        {
            return items.FirstOrDefault();
        }
    }
}
