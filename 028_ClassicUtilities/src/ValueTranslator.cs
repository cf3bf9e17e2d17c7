namespace Classic.Utilities
{
    /// <summary>
    /// Value translator of the Classic family. The family defines no value formats of its own,
    /// so a value is shown as it is stored.
    /// </summary>
    public sealed class ValueTranslator : IValueTranslator
    {
        public string FormatValue(string format, string value)
        {
            return value;
        }
    }
}
