internal static class ResourceStrings
{
    // The part's hidden-string decoder is not in the tree: each lookup answers "#" + n (README
    // "Hidden strings").
    internal static string aze(int n) { return "#" + n; }

    internal static string Get(int n) { return "#" + n; }

    internal static string GetString(int n) { return "#" + n; }
}

// The culture-resource key classes the reporter and view name (their resource files are not in the
// tree): each key is its own name, as CultureResources.GetString looks keys up by name.
internal static class ApplicationAPI
{
    internal const string AddSimCard = "AddSimCard";
    internal const string CellularProvider = "CellularProvider";
    internal const string CellularProviderStatus = "CellularProviderStatus";
    internal const string CellularSignal = "CellularSignal";
    internal const string CommunicatorStatus = "CommunicatorStatus";
    internal const string EarlyDate = "EarlyDate";
    internal const string EarlyTime = "EarlyTime";
    internal const string FrenquencyInfo = "FrenquencyInfo";
    internal const string FrenquencyInfoAction = "FrenquencyInfoAction";
    internal const string GSMCodeNumber = "GSMCodeNumber";
    internal const string GSMStatusCodeMessage = "GSMStatusCodeMessage";
    internal const string SensorParentNumber = "SensorParentNumber";
}

internal static class ResourcesAPI
{
    internal const string AcPowerFailure = "AcPowerFailure";
    internal const string AddressRange = "AddressRange";
    internal const string BatteryRemove = "BatteryRemove";
    internal const string FrenquencyInfoAction = "FrenquencyInfoAction";
    internal const string IStrReportStatesTabCentralTypeDevice = "IStrReportStatesTabCentralTypeDevice";
    internal const string IStrReport_SensorTitle = "IStrReport_SensorTitle";
    internal const string ParentStatusKey = "ParentStatusKey";
    internal const string StopFail = "StopFail";
    internal const string StopFail1 = "StopFail1";
    internal const string StopFail2 = "StopFail2";
    internal const string StopFail3 = "StopFail3";
}
