// Joined from EvteTix 012 (DGPTypes.cs; ZENBEZA 036 holds the same) into the BraleNix family.
namespace BraleNix.ConfigurationControl
{
    /// <summary>
    /// Numbering here differs from DGPType, for example 1235 is 2 here but 3 there.
    /// </summary>
    internal enum DGPTypes
    {
        WirelessDGP = 0,
        WirelessDGP_1230 = 1,
        WirelessDGP_1235 = 2
    }
}
