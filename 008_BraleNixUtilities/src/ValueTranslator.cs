namespace BraleNix.Utilities
{
    /// <summary>
    /// Value translator of the BraleNix family. The family defines no value formats of its own,
    /// so a value is shown as it is stored.
    /// </summary>
    public sealed class ValueTranslator : IValueTranslator
    {
        public static readonly ValueTranslator Instance = new ValueTranslator();

        private ValueTranslator()
        {
        }

        public string FormatValue(string format, string value)
        {
            return value;
        }
    }
}
