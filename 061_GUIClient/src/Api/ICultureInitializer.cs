namespace GUIClient.Api
{
    /// <summary>
    /// Sets the UI culture from the user settings.
    /// </summary>
    internal interface ICultureInitializer
    {
        void SetupActiveCulture();
    }
}
