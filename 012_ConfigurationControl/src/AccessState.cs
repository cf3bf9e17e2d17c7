/// <summary>
/// Outcome of checking a door/access selection.
/// </summary>
internal enum AccessState
{
    Undefined,
    ValidDLS,
    Conflict,
    ExceededLimit,
    DoesNotMatchSelectedType,
    SelectSelfType
}
