namespace BraleNix.Config
{
    /// <summary>
    /// Names of the event-grid type definitions (log classification) and of the "any" text.
    /// </summary>
    public static class EventGridResources
    {
        public const string SourceType = "SourceType";
        public const string TypeAny = "TypeAny";
        public const string Fuse = "Fuse";
        public const string PCConnDev = "PCConnDev";
    }
}
