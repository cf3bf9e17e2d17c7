namespace ZENBEZA.Log.Resources
{
    // The log view's resource texts. The assembly's resource file is not in the tree: element,
    // tool-strip and style names carry their own names, format texts only their placeholders, and
    // the one query the view formats is written from its callers (table, id column, id).

    internal static class ApplicationText
    {
        internal const string ButtonLocalExport = "ButtonLocalExport";
        internal const string ClearEvents = "ClearEvents: {0}";
        internal const string ClipboardCopy = "ClipboardCopy";
        internal const string ColumnOrdinalFormat = "D";
        internal const string ExportLogSummary = "{0} {1} {2} {3}";
        internal const string LogReportRootElement = "LogReport";
        internal const string NotifierUnknownMessageId = "#{0}";
        internal const string RetriewItemError = "RetriewItemError {0}: {1}";
        internal const string TableBorderSize = "1";
        internal const string TextFileFilter = "*.txt|*.txt";
        internal const string TimeZoneInfo = "{0} {1}";
        internal const string TxtExportLog = "TxtExportLog {0}: {1}";
        internal const string TxtExportVirtualListTitleRow = "{0};{1};{2};{3};{4};{5};{6};{7}";
        internal const string ValueSeperator = ": ";
        internal const string XmlFileFilter = "*.xml|*.xml";
    }

    internal static class ClassCssHelper
    {
        internal const string Style = " {";
        internal const string StyleBg = "\tbackground-image: url(";
        internal const string StyleBo = "background-repeat: no-repeat;";
        internal const string StyleBs = "padding-left: 20px;";
        internal const string StyleBu = "}";
        internal const string StyleCln = ");";
    }

    internal static class EventLogPanel
    {
        internal const string CssEventCategoryDefault = "category";
        internal const string CssEventCategoryPrefix = "category_";
        internal const string HelpKeyword = "EventLogPanel";
    }

    internal static class HtmlHeadElementNames
    {
        internal const string Head = "head";
        internal const string HtmlType = "type";
        internal const string MetaDesc = "meta";
        internal const string PlainText = "text/css";
        internal const string Style = "style";
        internal const string Title = "title";
        internal const string TitleTextType = "lang";
        internal const string TitleTextTypeValue = "en";
        internal const string Type = "media";
        internal const string TypeValue = "all";
    }

    internal static class LogContextMenu
    {
        internal const string ContextMenuCopyToClipboard = "ContextMenuCopyToClipboard";
        internal const string ContextMenuDeleteLog = "ContextMenuDeleteLog";
        internal const string ContextMenuLocalExport = "ContextMenuLocalExport";
    }

    internal static class LogReport
    {
        internal const string Border = "border";
        internal const string Data = "td";
        internal const string Header1 = "h1";
        internal const string Header2 = "h2";
        internal const string Meta = "meta";
        internal const string NbspHtmlBlank = "\u00a0";
        internal const string Row = "tr";
        internal const string Rowset = "tbody";
        internal const string TableRow = "thead";
        internal const string Value = "value";
    }

    internal static class MetadataEnumTypeNames
    {
        internal const string PanelTimeTypeEnum = "PanelTimeType";
    }

    internal static class SqlCommands
    {
        internal const string FilterForIdSingleEvent = "SELECT Time, EventTypeId, Source, Module, State, ExtraUser, Data, EventText, Details FROM {0} WHERE {1} = {2}";
    }

    internal static class ToolStripNames
    {
        internal const string ItemAllPrefix = " ";
        internal const string ToolStriDateRoomEnd = "ToolStriDateRoomEnd";
        internal const string ToolStriDateRoomStart = "ToolStriDateRoomStart";
        internal const string ToolStripAccCodeBox = "ToolStripAccCodeBox";
        internal const string ToolStripCmbCategory = "ToolStripCmbCategory";
        internal const string ToolStripCmbTypeParam = "ToolStripCmbTypeParam";
        internal const string ToolStripCmbTypes = "ToolStripCmbTypes";
        internal const string ToolStripDateEnd = "ToolStripDateEnd";
        internal const string ToolStripDateStart = "ToolStripDateStart";
        internal const string ToolStripRefreshButton = "ToolStripRefreshButton";
        internal const string ToolStripSmStatusBox = "ToolStripSmStatusBox";
        internal const string XML = "xml";
    }

    internal static class XmlSettings
    {
        internal const string Class = "class";
        internal const string Data = "td";
        internal const string IndentChars = "\t";
    }

    internal static class ZenbezaStyleSheet
    {
        internal const string Css = "";
    }

    /// <summary>
    /// Image names; the images themselves are not in the tree.
    /// </summary>
    internal static class Images
    {
        internal const string FilterRefreshButton = "FilterRefreshButton.png";
        internal const string AccessPoint = "AccessPoint.png";
        internal const string Controller = "Controller.png";
        internal const string Door = "Door.png";
        internal const string Reader = "Reader.png";
        internal const string System = "System.png";
        internal const string TaConsole = "TaConsole.png";
        internal const string Web = "Web.png";

        internal static class ImageKeys
        {
            internal const string AccessPoint = "AccessPoint";
            internal const string Controller = "Controller";
            internal const string Door = "Door";
            internal const string Reader = "Reader";
            internal const string System = "System";
            internal const string TaConsole = "TaConsole";
            internal const string UiMessages = "UiMessages";
            internal const string Web = "Web";
        }
    }
}
