namespace Classic.Utilities
{
    /// <summary>
    /// Has the same signature as IValueTranslator.FormatValue, so either can wrap the other.
    /// </summary>
    public delegate string ValueTranslator1(string format, string value);
}
