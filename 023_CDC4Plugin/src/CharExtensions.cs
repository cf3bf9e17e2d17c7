/// <summary>
/// Characters a connection settings text may hold.
/// </summary>
internal static class CharExtensions
{
    /// <summary>
    /// Printable ASCII, space included.
    /// </summary>
    internal static bool IsUdCharacter(this char ch)
    {
        return ch >= ' ' && ch <= '~';
    }
}
