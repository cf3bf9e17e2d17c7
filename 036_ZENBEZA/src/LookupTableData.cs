// Joined from EvteTix 012 (CompareOperator.cs): how ValueConstraint compares the two fields of a query (QueryParameters'
// table data). Date and Number are the kinds DeviceConfigurator's schedule checks name (012's Range, BraleNix 004's
// DateRange/NumericRange): no comparison applies to them, as with 012's Range.
/// <summary>
/// Comparison of a value with a limit (or a range of two limits) in range and consistency checks.
/// </summary>
internal enum LookupTableData
{
    Equal,
    NotEqual,
    Greater,
    NotGreater,
    GreaterOrEqual,
    Lesser,
    NotLesser,
    LesserOrEqual,
    Date,
    Number
}
