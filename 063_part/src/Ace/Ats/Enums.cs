/*
 * Option sets for a panel link whose members keep their implicit values counting from 0, so
 * Default, Stand_alone and None are each 0 and inserting a member shifts every later value.
 */
namespace Ace.Ats
{
    /// <summary>
    /// How the link is polled.
    /// </summary>
    public enum ClassicPollingMode
    {
        Default,
        Ping,
        Log,
        NONE,
        CONTINUOUS
    }

    /// <summary>
    /// How the panel is addressed on the link.
    /// </summary>
    public enum ClassicAddressingMode
    {
        Stand_alone,
        Multidrop,
        Serial,
        Subnetwork,
        UNA,
        UDP
    }

    /// <summary>
    /// Cipher of the link.
    /// </summary>
    public enum CipherType
    {
        None,
        TwoFish,
        AES,
        AES256,
        XOR
    }
}
