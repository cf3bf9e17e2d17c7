namespace EvteTix.Log
{
    /// <summary>
    /// Card presentation formats, as the format numbers of CardDataConverter (0 ES, 1 PS).
    /// </summary>
    internal static class KeyTypes
    {
        public const int Card = 0;
        public const int UnsignedCard = 1;
    }
}
