namespace ClassicPlugin
{
    /// <summary>
    /// The plug-in's message texts, from the family's CultureResources (a text not found is shown by its name).
    /// </summary>
    internal static class Strings
    {
        internal static string InvalidFields => Classic.Config.CultureResources.GetString("InvalidFields");
    }
}
