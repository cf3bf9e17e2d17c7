/// <summary>
/// Mutable value type pairing a row and a column as two integers.
/// </summary>
internal struct Position
{
    public int Row;
    public int Column;
}
