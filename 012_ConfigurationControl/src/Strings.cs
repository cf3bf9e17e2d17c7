/// <summary>
/// Separators and patterns the schedule editor joins its texts with.
/// </summary>
internal static class Strings
{
    public const string _comma = ", ";
    public const string _2ss = "{0} {1}";
}
