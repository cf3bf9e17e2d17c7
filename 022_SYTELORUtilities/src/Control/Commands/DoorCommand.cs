/*
 * Door command codes with zero meaning none; codes seven and eight are the Extended forms of Open
 * and TimeOpen.
 */
namespace SYTELOR.Utilities.Control.Commands
{
    public enum DoorCommand
    {
        None = 0,
        Lock = 1,
        Unlock = 2,
        TimeOpen = 3,
        Open = 4,
        Disable = 5,
        Enable = 6,
        OpenExtended = 7,
        TimeOpenExtended = 8
    }
}
