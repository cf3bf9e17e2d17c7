using System;

using IXRIREL.Utilities;

using ZalvaRel.Configuration;

/// <summary>
/// String converter to display a byte array as formatted text
/// </summary>
internal sealed class ByteArrayConverter : StringConverterValidate
{
	/// <summary>
	/// Create a new instance of the ByteArrayConverter string converter
	/// </summary>
	public ByteArrayConverter()
	{
	}

	/// <summary>
	/// Convert bytes into a formatted string
	/// </summary>
	/// <param name="context">Information about the context</param>
	/// <param name="culture">Information about the culture</param>
	/// <param name="value">Information to convert</param>
	/// <param name="type">Type to convert to</param>
	/// <returns>Converted data</returns>
	public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, System.Type type)
	{
		// A database null shows as empty text; any other value that is not a byte array also gives
		// empty text through CreatePhaseString.
		if (value is System.DBNull)
		{
			return string.Empty;
		}
		return CreatePhaseString(value as byte[]);
	}

	/// <summary>
	/// Perform the ConvertFrom base operation
	/// </summary>
	/// <param name="context">Information about the context</param>
	/// <param name="culture">Information about the culture</param>
	/// <param name="value">Information to convert</param>
	/// <returns>Converted value</returns>
	public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
	{
		return base.ConvertFrom(context, culture, value);
	}

	/// <summary>
	/// Build the display string of the bytes
	/// </summary>
	/// <param name="phaseArray">Bytes to create a string from</param>
	/// <returns>Formated string of the bytes</returns>
	private string CreatePhaseString(byte[] phaseArray)
	{
		System.Text.StringBuilder phaseArrayBuilder = new System.Text.StringBuilder();
		if (phaseArray == null)
		{
			return string.Empty;
		}
		// Every byte but the last uses one format and the last uses the other, so the text ends
		// without a trailing separator; an empty array gives empty text.
		for (int i = 0; i < phaseArray.Length; ++i)
		{
			if (i != (phaseArray.Length - 1))
			{
				phaseArrayBuilder.Append(string.Format(QuasiClass.SQLStrings.ItemFormat, phaseArray[i]));
			}
			else
			{
				phaseArrayBuilder.Append(string.Format(QuasiClass.SQLStrings.LastItemFormat, phaseArray[i]));
			}
		}
		return phaseArrayBuilder.ToString();
	}
}
