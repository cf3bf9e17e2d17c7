namespace Classic.Utilities
{
    /// <summary>
    /// Has the same signature as IValueTranslator.FormatValue, so either can wrap the other.
    /// </summary>
    public delegate string ValueTranslatorCallback(string format, string value);
}
