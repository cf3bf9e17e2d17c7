/// <summary>
/// The string table of this part; its table and decoder are not in the tree, so a string is shown by its number.
/// </summary>
internal static class ResourceStrings
{
    internal static string GetString(int id) => "#" + id;

    // The account-code check's messages (AccountCodeValidator, joined from 009) keep 009's numbers.
    internal static string LocalizedText1() => GetString(-721622056);

    internal static string LocalizedText64() => GetString(-721625003);

    internal static string LocalizedText65() => GetString(-721624978);
}
