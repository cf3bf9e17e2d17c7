/// <summary>
/// Texts the plug-in's converters share.
/// </summary>
internal static class CdC4Plugin
{
    /// <summary>The text SecondsTimeConverter renders for an unset value.</summary>
    internal static readonly string NA = string.Empty;
}
