namespace Scheduler.Config
{
	internal static class StringExtensions
	{
		/// <summary>
		/// The text with its first character in upper case, e.g. "daily, weekly" gives
		/// "Daily, weekly".
		/// </summary>
		internal static string FirstToUpper(this string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return text;
			}
			return char.ToUpper(text[0]) + text.Substring(1);
		}
	}
}
