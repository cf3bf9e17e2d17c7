/*
 * Formats a string value by a format string and returns the text.
 */
namespace IXRIREL.Utilities
{
    public interface IValueTranslator
    {
        string FormatValue(string format, string value);
    }
}
