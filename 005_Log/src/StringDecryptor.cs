/// <summary>
/// Protected text of the event log, looked up by number. The table is not in the tree: the
/// number itself is returned as text.
/// </summary>
internal static class StringDecryptor
{
    internal static string Decrypt(int id)
    {
        return "#" + id;
    }
}
