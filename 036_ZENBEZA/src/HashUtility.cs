// Joined from 045_ConfigurationControl/src/HashUtility.cs (IXRIREL): the FNV-1a hash DeviceConfigService switches its menu action names on.
/// <summary>
/// FNV-1a over UTF-16 chars; a null string hashes to 0, an empty string to the offset basis.
/// </summary>
internal sealed class HashUtility
{
    internal static uint ComputeFnv1aHash(string text)
    {
        uint hash = default(uint);
        if (text != null)
        {
            hash = 2166136261u;
            for (int index = 0; index < text.Length; index++)
            {
                hash = (text[index] ^ hash) * 16777619u;
            }
        }

        return hash;
    }
}
