/// <summary>
/// Names and formats the configuration service shares with the family's definition files (menu
/// action names, tree node texts, loader values) and the texts it builds.
/// </summary>
internal static class Loader
{
    /// <summary>Format arguments: key column, table, panel id. Column 0 is the value the rules test, column 1 the index shown.</summary>
    internal const string VALIDATION_QUERY_FORMAT = "SELECT {0}, {0} FROM {1} WHERE DeviceIndex = {2}";
    internal const string STR_VALIDATION_SEPARATOR = " ";
    internal const string VALIDATION_INDEX_TEXT = "ConfigService/Validation/Index";

    internal const string NODE_TEXT = "NODE_TEXT";
    internal const string NODE_TEXT_PANEL = "PANEL";
    internal const string NODE_TEXT_LOOP = "LOOP";
    internal const string NODE_TEXT_OUTPUT = "OUTPUT";
    internal const string NODE_TEXT_PRINTER = "PRINTER";
    internal const string NODE_TEXT_REL = "REL";
    internal const string NODE_TEXT_EVNTOUT = "EVNTOUT";

    internal const string MENU_ITEM_ADD = "Add";
    internal const string MENU_ITEM_DELETE = "Delete";
    internal const string MENU_ITEM_REPORT_ALL = "ReportAll";
    internal const string MENU_ITEM_QUICK_STEPS_CONFIGURATION_REPORT = "QuickStepsConfigurationReport";
    internal const string MENU_ITEM_SEARCH = "Search";
    internal const string MENU_ITEM_REPORT = "Report";
    internal const string MENU_ITEM_LOAD_DEFAULT = "LoadDefault";

    internal const string CSV_FILE_EXTENSION = ".csv";
    internal const string CSV_FILE_FILTER = "|*.csv";
    internal const string COMMUNITY_CARD_VERSION = "CommunityCardVersion.xml";
    internal const string STR_DASH = "-";
    /// <summary>Format arguments: dialog caption, device caption, lowest and highest number.</summary>
    internal const string ADD_RECORD_CAPTION_FORMAT = "{0} - {1} ({2}-{3})";

    internal const string STR_RESOURCE = "MaxResources";
    internal const string STR_MODULE = "MaxModules";
    internal const string STR_ACCESS_NODE_FIRST = "AccessNode1";
    internal const string STR_ACCESS_NODE_SECOND = "AccessNode2";
    internal const string MSDE_CONNECTED_LESS_EQUAL_CONNECTED = "CONNECTED<=CONNECTED";
}
