/// <summary>
/// Holds an int code and two nullable int bounds, all set by the constructor.
/// </summary>
internal sealed class IntRange
{
    internal int code;

    internal int? minValue;

    internal int? maxValue;

    internal IntRange(int n, int? s, int? e)
    {
        code = n;
        minValue = s;
        maxValue = e;
    }
}
