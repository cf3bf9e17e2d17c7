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
        ViewCCAccess = CommandAndControlViewAccess
    }
}
