using System;
using System.Windows.Forms;

using UdPluginApi;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;
using Utilities = UdPluginApi.Utilities;

namespace IXRIREL.ConfigurationControl
{
	#region struct SeasonalWindow
	/// <summary>
	/// Yearly day/month window that can be switched on or off.
	/// </summary>
	/// <remarks></remarks>
	internal struct SeasonalWindow
	{
		private int mStartDay;

		private int mStartMonth;

		private int mEndDay;

		private int mEndMonth;

		private bool mEnabled;

		public int StartDay()
		{
			return mStartDay;
		}

		public void StartDay(int value)
		{
			mStartDay = value;
		}

		public int StartMonth()
		{
			return mStartMonth;
		}

		public void StartMonth(int value)
		{
			mStartMonth = value;
		}

		public int EndDay()
		{
			return mEndDay;
		}

		public void EndDay(int value)
		{
			mEndDay = value;
		}

		public int EndMonth()
		{
			return mEndMonth;
		}

		public void EndMonth(int value)
		{
			mEndMonth = value;
		}

		public bool IsEnabled()
		{
			return mEnabled;
		}

		public void SetEnabled(bool value)
		{
			mEnabled = value;
		}

		/// <summary>
		/// Checks two enpoints to see if the datetime lands inbetween this
		/// </summary>
		/// <param name="processTime"></param>
		/// <returns></returns>
		/// <remarks></remarks>
		public bool IsInWindow(DateTime processTime)
		{
			// Both dates use the year of processTime; an end before the start means the window
			// crosses the new year, such as December to February. A disabled window is never in range;
			// in an enabled one an invalid day such as 30 February throws.
			if (!IsEnabled())
				return false;
			var start = new DateTime(processTime.Year, StartMonth(), StartDay());
			var end = new DateTime(processTime.Year, EndMonth(), EndDay());
			var day = processTime.Date;
			// Both ends count as inside the window, including any time on the end day; a disabled
			// window is never in range.
			var ret = IsEnabled() && (end.CompareTo(start) >= 0
				? ((day.CompareTo(start) >= 0) && !(day.CompareTo(end) > 0))
				: ((day.CompareTo(start) >= 0) || !(day.CompareTo(end) > 0)));
			return ret;
		}
	}

	#endregion

} // Namespace
