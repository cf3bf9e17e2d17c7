/*
 * Duress modes. Because None is -1, default(Duress) is Disable, not None.
 */
namespace ZENBEZA.ConfigurationControl.Helpers
{
    internal enum Duress
    {
        None = -1,
        Disable,
        IncLastDigit,
        AddLastDigit,
        AddFirstDigit
    }
}
