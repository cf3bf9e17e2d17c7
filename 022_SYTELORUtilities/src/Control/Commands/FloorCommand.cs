/*
 * Floor command codes to grant access or secure, with zero meaning no command.
 */
namespace SYTELOR.Utilities.Control.Commands
{
    public enum FloorCommand
    {
        None = 0,
        Access = 1,
        Secure = 2
    }
}
