namespace UdPluginApi.Data
{
    /// <summary>
    /// The codes fall in two groups, 1001–1010 and 2002–2016, and must stay fixed.
    /// RunSchedulerAccess is 20010, which lies outside the 2000s sequence.
    /// </summary>
    public enum UdPermissionType
    {
        None,
        CommandAndControlActionsAccess = 1001,
        EditPanelConfigurationDataAccess = 1002,
        UploadingEventLogAccess = 1003,
        ReadFromPanelAccess = 1004,
        ReadAndWriteToPanelAccess = 1005,
        BrowsePanelDataAccess = 1006,
        DiagnosticsAccess = 1007,
        SecureAccess = 1008,
        CommandAndControlViewAccess = 1009,
        CommandAndControlFlagsSetupAccess = 1010,
        ExportPanelAccess = 2002,
        AllPanelsAccess = 2003,
        EditUsersInPanelAccess = 2004,
        RestorePointRemoveAccess = 2005,
        PanelCreateAccess = 2006,
        PanelRemoveAccess = 2007,
        PanelConnectAccess = 2008,
        EditOperatorsAccess = 2009,
        RunSchedulerAccess = 20010,
        RunMonitorAccess = 2011,
        RunGUIAccess = 2012,
        RunConfiguratorAccess = 2013,
        CustomersAndSitesAccess = 2014,
        TakingPictureAccess =2015,
        EditUserGroupsInPanelAccess = 2016
    }
}
