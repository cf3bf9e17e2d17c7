/*
 * Contract for parsing hex text into bytes within length bounds, and formatting bytes back to
 * text.
 */
namespace SYTELOR.Utilities.Api
{
    public interface IHexBytesConverter
    {
        bool TryParse(string input, int minLen, int maxLen, out byte[] result);

        string ConvertToString(byte[] input);
    }
}
