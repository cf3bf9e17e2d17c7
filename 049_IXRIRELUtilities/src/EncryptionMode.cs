namespace IXRIREL.Utilities
{
    /// <summary>
    /// Unknown means the mode has not been read yet. None is 0 and Aes128 is 1.
    /// </summary>
    public enum EncryptionMode
    {
        Unknown = -1,
        None,
        Aes128,
        // 001 (GetMasterEncryptionKey): the encrypted link, by its level name.
        L2 = Aes128
    }
}
