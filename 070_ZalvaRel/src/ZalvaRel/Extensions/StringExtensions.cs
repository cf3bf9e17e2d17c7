using System.Globalization;

namespace ZalvaRel.Extensions
{
	/// <summary>
	/// Conversions of text read from configuration XML.
	/// </summary>
	public static class StringExtensions
	{
		/// <summary> The text as an invariant-culture integer (FormatException when it is none). </summary>
		public static int ToInt(this string text)
		{
			return int.Parse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);
		}
	}
}
