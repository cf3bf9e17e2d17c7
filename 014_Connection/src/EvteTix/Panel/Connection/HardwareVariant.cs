// Joined from BraleNix 008 (HardwareVariant.cs): DeviceDiscoveryData.HardwareVariant.
namespace EvteTix.Panel.Connection
{
    /// <summary>
    /// Named hardware variants of a panel board; the raw number read from the panel maps onto
    /// these (DeviceDiscoveryData.HardwareVariant), and firmware files carry one too.
    /// </summary>
    public enum HardwareVariant
    {
        None = 0,
        Unknown,
        Standard,
        StandardVilkaar,
        Advanced,
        B500,
        Ats500
    }
}
