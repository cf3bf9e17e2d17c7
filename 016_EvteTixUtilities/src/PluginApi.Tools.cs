namespace EvteTix.Utilities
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
        // The discovery data's names (014 DeviceDiscoveryData): normal is the AES mode.
        Normal = Aes128,
        Aes = Aes128,
        Architect,
    }
}
