/*
 * Gets an int reset code, resets with an int engineer code, and reports a bool result.
 */
namespace IXRIREL.Utilities
{
    public interface IControlEngineerReset: IControlGeneric
    {
        int GetResetCode();
        void DoReset(int engineerResetCode);
        bool GetResetResult();        
    }
}
