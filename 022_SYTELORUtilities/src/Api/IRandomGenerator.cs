/*
 * Contract for filling a byte array the caller supplies with random bytes.
 */
namespace SYTELOR.Utilities.Api
{
    public interface IRandomGenerator
    {
        void GetBytes(byte[] data);
    }
}
