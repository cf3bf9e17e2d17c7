/*
 * Converts between a minute count and its text form for a property grid, and accepts empty input
 * as null.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Text.RegularExpressions;
using ZalvaRel.Configuration;

internal sealed class DurationConverter : StringConverterValidate
	{
		public DurationConverter()
		{
		}

		public override bool Validate(PropBag bag, string text)
		{
			return Regex.IsMatch(text, StringTable.bdb(-1941991024));
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (value == null)
			{
				return string.Empty;
			}
			if (value is DBNull)
			{
				return string.Empty;
			}
			if (value.ToString() == string.Empty)
			{
				return string.Empty;
			}
			if (value.ToString() == StringTable.bdb(-1941991051))
			{
				return StringTable.bdb(-1942036537);
			}
			// Hours is the hour component only, so 90 gives 1 and 30, while 1500 gives 1 and 0
			// because whole days are dropped.
			TimeSpan timeSpan = TimeSpan.FromMinutes((double)Convert.ToInt32(value));
			return string.Format(StringTable.bdb(-1942037281), timeSpan.Hours, timeSpan.Minutes);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (!(value is string))
			{
				return base.ConvertFrom(context, culture, value);
			}
			if (string.IsNullOrEmpty(value.ToString()))
			{
				return null;
			}
			string str = null;
			// Text lacking the marker is first wrapped in a format template so TimeSpan.TryParse
			// can read it.
			if (!value.ToString().Contains(StringTable.bdb(-1942037237)))
			{
				str = string.Format(StringTable.bdb(-1942037261), value);
			}
			else
			{
				str = value.ToString();
			}
			// The table entry that ConvertTo emits for its special value maps back to 1440 minutes
			// here.
			if (str == StringTable.bdb(-1942036537))
			{
				return 1440;
			}
			TimeSpan timeSpan;
			if (TimeSpan.TryParse(str, out timeSpan))
			{
				// Returns the span's whole minutes with fractions cut off; a span of 1 hour 30
				// minutes returns 90.
				return (int)timeSpan.TotalMinutes;
			}
			return string.Empty;
		}

		public override bool AcceptNull(PropBag bag)
		{
			return true;
		}
	}
