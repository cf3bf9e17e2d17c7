/*
 * Panel command codes, with zero meaning no command.
 */
namespace SYTELOR.Utilities.Control.Commands
{
    public enum PanelCommand
    {
        None = 0,
        SetTimeAndDate = 1,
        SecureDataForReaders = 2,
        BatteryTest = 3,
        SecureDataForReadersEx = 4
    }
}
