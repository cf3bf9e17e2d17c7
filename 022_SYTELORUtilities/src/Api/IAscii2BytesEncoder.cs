/*
 * Contract for writing a string as ASCII bytes into a buffer the caller supplies, reporting
 * success.
 */
namespace SYTELOR.Utilities.Api
{
    public interface IAscii2BytesEncoder
    {
        bool TryEncode(string value, byte[] buffer);
    }
}
