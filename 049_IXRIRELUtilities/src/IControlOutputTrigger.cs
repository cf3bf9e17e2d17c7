/*
 * Activates or deactivates an output by a short id, either directly or through the Shedule
 * methods.
 */
namespace IXRIREL.Utilities
{
    public interface IControlOutputTrigger : IControlGeneric
    {
        bool Activate(short outputId);
        bool Deactivate(short outputId);
        bool SheduleActivate(short outputId);
        bool SheduleDeactivate(short outputId);
    }


}
