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
        /// <summary>
        /// The modes BraleNix panels report in their discovery data, and the classic 128-bit mode the
        /// plug-in sets.
        /// </summary>
        Normal,
        Architect,
        Classic128,
    }
}
