namespace ZalvaRel.Configuration
{
    /// <summary>
    /// How a property is shown and edited: freely, hidden, or protected in one of the ways the
    /// families' editors check.
    /// </summary>
    public enum ProtectedLevel
    {
        None,
        Editable,
        Hidden,
        CrossConfigOnly,
        DESPassword,
        ENCRIPTED_READONLY,
        Encrypted
    }
}
