// Written from their caller (CommandControlReporter.AddStyles and its tags): the report's style classes,
// by the class names its tags use, and their style data in the plainest form (as BraleNix 003 writes its
// view's report styles); and the names of the definition files the scheduler's diagnostics read their
// report devices from, which are in no part (each its own name), so those lists stop there.
namespace ZENBEZA.CommandControl
{
    internal static class Helper
    {
        internal const string StyleTagName = "body";
        internal const string Box = ".box";
        internal const string StateStyleOn = ".state_style_on";
        internal const string StateStyleOff = ".state_style_off";
        internal const string StateResultOn = ".state_result_on";
        internal const string StateResultOff = ".state_result_off";
        internal const string ResultEnabled = ".result_enabled";
        internal const string MenusField = ".menus_field";
        internal const string ResultLeft = ".result_left";
        internal const string ResultRight = ".result_right";
    }

    internal static class Constants
    {
        internal const string ReportStyleData = "display: block;";
        internal const string ReportKeypadStyleData = "display: inline-block; width: 20em; font-weight: bold;";
        internal const string ReportKeypadStyleDataOff = "display: inline-block; width: 20em; color: gray;";
        internal const string ReportStateResultDataOn = "color: green; font-weight: bold;";
        internal const string ReportStateResultDataOff = "color: red;";
        internal const string ReportStateStyleDataOn = "display: inline-block; width: 20em;";
        internal const string ResultEnabledStyleData = "color: green;";
        internal const string MenusFieldStyleData = "font-style: italic;";
        internal const string LeftResultStyleData = "float: left;";
        internal const string RightResultStyleData = "float: right;";
    }
}

namespace ZENBEZA.Communication
{
    internal static class ConstantValues
    {
        internal const string ZENBEZASchedulerReportDevice = "ZENBEZASchedulerReportDevice";
        internal const string CPPCDCSchedulerReportDevice = "CPPCDCSchedulerReportDevice";
    }
}
