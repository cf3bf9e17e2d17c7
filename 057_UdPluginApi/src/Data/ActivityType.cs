namespace UdPluginApi.Data
{
    /// <summary>
    /// Values are grouped in hundreds: 1 for login, 101 for logout, 201 for configuration, 301 for
    /// execute, 401 for operator and 501 for cleanup. The values are explicit, so they must stay
    /// fixed.
    /// </summary>
    public enum ActivityType
    {
        loginToGUI = 1,
        loginToTS = 2,
        loginToMonitor = 3,
        loginToOperator = 4,
        
        logOutGUI = 101,
        logOutTS = 102,
        logOutMonitor = 103,
        logOutOperator = 104,
        FromApplicationClose = logOutGUI,

        modifyConfig = 201,
        createConfig = 202,
        deleteConfig = 203,

        executeCC = 301,
        // EvteTix (010).
        DeviceCommandAndControl = executeCC,
        executeDiagnostic = 302,
        executeConnection = 303,
        executeSynch = 304,
        // The panel transfers the Classic device session records (downloads, event-log upload) are
        // synchronisations, as its uploads (304) are.
        DownloadFull = executeSynch,
        DownloadPartial = executeSynch,
        DeviceLog = executeSynch,
        // CDC4 (023): opening the panel link, and its transfers.
        NetworkConnection = executeConnection,
        NetworkActivity = executeSynch,
        DeviceFull = executeSynch,

        modifyOperator = 401,
        createOperator = 402,
        deleteOperator = 403,

        activityCleanup = 501,

        BreaksetCreate = 601,
        BreaksetEdit,
        BreaksetDelete,
        BreaksetView,
        TestsetCreate,
        TestsetEdit,
        TestsetDelete,
        TestsetView,
        ProbeEdit,
        ProbeDelete,
        ProbeView,
        CustomerCreate,
        CustomerEdit,
        CustomerDelete,
        CustomerView,
        AimplanEdit,
        AimplanDelete,
        AimplanView,
        ActivityView,

        // BraleNix (009): a transfer that changed the panel or its record (a synchronisation, as
        // above), and the panel link opened.
        PanelModified = executeSynch,
        PanelConnected = executeConnection,
        // IXRIREL (001): a panel's accepted connection, and a panel created from a probe.
        DevicePermit = executeConnection,
        DeviceAdded = createConfig
    }
}
