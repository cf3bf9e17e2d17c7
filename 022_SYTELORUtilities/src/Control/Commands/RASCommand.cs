/*
 * RAS command codes with zero meaning none, matching DGPCommand value for value.
 */
namespace SYTELOR.Utilities.Control.Commands
{
    public enum RASCommand
    {
        None = 0,
        Isolate = 1,
        Unisolate = 2,
        ResetScKey = 3
    }
}
