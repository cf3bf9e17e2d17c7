namespace BraleNix.Config
{
    /// <summary>
    /// Message texts of the utilities, from the culture resources.
    /// </summary>
    public static class Messages
    {
        public static string Id1021 { get { return CultureResources.GetString("Id1021"); } }
    }
}
