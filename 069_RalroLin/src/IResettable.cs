/// <summary>
/// Single-method contract for types whose state can be reset on request.
/// </summary>
internal interface IResettable
{
    void Reset();
}
