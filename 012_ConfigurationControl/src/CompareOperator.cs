/// <summary>
/// Comparison of a value with a limit (or a range of two limits) in range and consistency checks.
/// </summary>
internal enum CompareOperator
{
    Equal,
    NotEqual,
    Greater,
    NotGreater,
    GreaterOrEqual,
    Lesser,
    NotLesser,
    LesserOrEqual,
    Range
}
