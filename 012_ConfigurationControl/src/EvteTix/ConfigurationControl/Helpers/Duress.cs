/*
 * Duress modes: None is -1, Disable 0, then 1 to 3.
 */
namespace EvteTix.ConfigurationControl.Helpers
{
    enum Duress
    {
        None = -1,
        Disable = 0,

        IncLastDigit,
        AddLastDigit,
        AddFirstDigit,
    }

   
}
