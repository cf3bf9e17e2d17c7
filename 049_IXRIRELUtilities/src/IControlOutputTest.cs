/*
 * Activates or deactivates an output by a short id, each returning a bool.
 */
namespace IXRIREL.Utilities
{
    public interface IControlOutputTest : IControlGeneric
    {
        bool Activate(short outputId);
        bool Deactivate(short outputId);
    }


}
