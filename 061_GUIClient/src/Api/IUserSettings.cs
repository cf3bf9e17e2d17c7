namespace GUIClient.Api
{
    /// <summary>
    /// The user settings of the client, kept in the user settings file.
    /// </summary>
    internal interface IUserSettings
    {
        int LastCommonUsers { get; set; }

        bool Modified { get; set; }

        string DatabaseConnection { get; }

        int CheckForUpdate { get; set; }

        string UserCulture { get; set; }

        bool ShowLastLogin { get; set; }

        int[] DeviceIds { get; set; }
    }
}
