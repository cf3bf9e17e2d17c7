/// <summary>
/// FNV-1a style 32-bit hash that XORs each whole UTF-16 char and then multiplies with wraparound.
/// Null hashes to 0, and an empty string hashes to 2166136261.
/// </summary>
internal sealed class StringHasher
{
    internal static uint ComputeHash(string value)
    {
        uint hash = default;
        if (value != null)
        {
            hash = 2166136261u;
            for (
                int index = 0;
                index < value.Length;
                index++)
            {
                hash = (value[index] ^ hash) * 16777619u;
            }
        }
        return hash;
    }
}
