/// <summary>
/// Single-method contract for types that can be told to flush.
/// </summary>
internal interface IFlushable
{
    void Flush();
}
