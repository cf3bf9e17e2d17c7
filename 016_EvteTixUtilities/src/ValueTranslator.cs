using System;
using ZalvaRel.Configuration;

namespace EvteTix.Utilities
{
    /// <summary>
    /// Shows a stored number as the member name of the configuration type named by the format; the
    /// value is returned unchanged when there is no format, no such type or no member for it.
    /// </summary>
    public sealed class ValueTranslator : IValueTranslator
    {
        private readonly TypeMaker typeMaker;

        public ValueTranslator(TypeMaker typeMaker)
        {
            this.typeMaker = typeMaker;
        }

        public string FormatValue(string format, string value)
        {
            if (string.IsNullOrEmpty(format) || string.IsNullOrEmpty(value))
                return value;
            int number;
            if (!int.TryParse(value, out number))
                return value;
            var type = typeMaker.GetDefType(format);
            return type == null ? value : Enum.GetName(type, number) ?? value;
        }
    }
}
