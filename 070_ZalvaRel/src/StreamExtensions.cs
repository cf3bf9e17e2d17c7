/*
 * Reads a whole stream as text with the given encoding and disposes the reader. When stripBom is
 * set and the text starts with the marker string from StringTable, its first character is removed.
 */
using System.IO;
using System.Text;

internal static class StreamExtensions
{
    internal static string ReadTextWithOptionalBom(this Stream stream, Encoding encoding, bool stripBom)
    {
        string text;
        using (StreamReader reader = new StreamReader(stream, encoding))
        {
            text = reader.ReadToEnd();
        }
        if (!stripBom || !text.StartsWith(StringTable.Get(-649245035)))
        {
            return text;
        }
        return text.Substring(1);
    }
}
