namespace UdPluginApi.Data
{
    /// <summary>
    /// A bitmask: 3 is the combination of 1 and 2.
    /// </summary>
    public enum UdComplexPermission
    {
        Default = 0,
        // CDC4 (023)
        None = Default,
        BrowsePanelDataAccess = 1,
        EditUsersInPanelAccess = 2,
        BrowsePanelDataAndEditUsersInPanelAccess = BrowsePanelDataAccess | EditUsersInPanelAccess,
        CommandAndControlViewAccess = 4,
        BrowseAccess = BrowsePanelDataAccess,
        EditUsersAccess = EditUsersInPanelAccess,
        BrowseOrEditUsersAccess = BrowsePanelDataAndEditUsersInPanelAccess,
        ViewCCAccess = CommandAndControlViewAccess,
        // The ZENBEZA plug-in's (040) names: readings browse the panel's data, acknowledgment is a
        // command & control view job, the others need no complex permission.
        UcpReadings = BrowsePanelDataAccess,
        Acknowledgment = CommandAndControlViewAccess,
        UcpSettings = Default,
        UcpTags = Default,
        Slave = Default
    }
}
