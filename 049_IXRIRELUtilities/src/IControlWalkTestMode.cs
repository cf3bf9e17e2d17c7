/*
 * Switches the walk-test mode to a WalkTestMode value and returns a bool.
 */
namespace IXRIREL.Utilities
{
    public interface IControlWalkTestMode: IControlGeneric
    {
        bool ChangeWalkTestMode(WalkTestMode mode);
    }
}
