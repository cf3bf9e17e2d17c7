namespace BraleNix.Utilities
{
    // stub
    //=====================================================
    public enum EncryptionMode
    {
        /// <summary>
        /// -1 means the mode has not been determined, which is separate from None.
        /// </summary>
        Unknown = -1,
        None = 0,
        Aes128,
    }
}
