namespace GUIClient.Api
{
    /// <summary>
    /// Loads and stores the user settings file.
    /// </summary>
    internal interface IUserSettingsManager
    {
        void Load();

        void Store();
    }
}
