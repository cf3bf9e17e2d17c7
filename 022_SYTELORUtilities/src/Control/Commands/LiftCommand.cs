/*
 * Lift command codes to disable or enable, with zero meaning no command.
 */
namespace SYTELOR.Utilities.Control.Commands
{
    public enum LiftCommand
    {
        None = 0,
        Disable = 1,
        Enable = 2
    }
}
