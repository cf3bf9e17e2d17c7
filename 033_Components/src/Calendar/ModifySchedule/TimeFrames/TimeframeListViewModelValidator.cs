/*
 * Validates the time-frame list as a single property rule. It first flags every row whose selected
 * days and times collide with another row. It then runs each row's own validator, which reads that
 * Overlap flag. The list is valid only if every row is valid.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Components.Framework.Validation;
using CalendarRes = Components.Calendar.CalendarRes;

namespace Components.Calendar.ModifySchedule.TimeFrames
{
	internal sealed class TimeframeListViewModelValidator : ValidatorBase<ITimeframeListViewModel>
	{
		public TimeframeListViewModelValidator()
		{
			var timeframesListMustExistRule = Predicate(
				m => ValidateTimefarmes(m.Timeframes),
				CalendarRes.ValidationMessage_InvalidTimeframes);

			AddPropertyRule(m => m.Timeframes, timeframesListMustExistRule);
		}

		private bool ValidateTimefarmes(ObservableCollection<TimeframeViewModel> timeframes)
		{
			// Must run before the per-row checks, since TimeframeViewModelValidator reads Overlap.
			SetOverlapFieldInTimeframes(timeframes);
			var allAreValid = true;
			// No early exit: every row is validated so each one updates its own message.
			foreach (var timeframe in timeframes)
			{
				if (!timeframe.Validate().IsValid)
				{
					allAreValid = false;
				}
			}

			return allAreValid;
		}

		private void SetOverlapFieldInTimeframes(ObservableCollection<TimeframeViewModel> timeframes)
		{
			// Clears the flags first so a row that no longer collides loses its overlap error.
			foreach (var timeframe in timeframes)
			{
				timeframe.Overlap = false;
			}

			// Compares each unordered pair once and flags both rows of a colliding pair. For 4
			// rows that is 6 comparisons.
			for (var firstTimeframeIndex = 0; firstTimeframeIndex < timeframes.Count; firstTimeframeIndex++)
			{
				var firstTimeframe = timeframes[firstTimeframeIndex];
				for (var secondTimeframeIndex = firstTimeframeIndex + 1;
					secondTimeframeIndex < timeframes.Count;
					secondTimeframeIndex++)
				{
					var secondTimeframe = timeframes[secondTimeframeIndex];
					if (TwoTimeframesOverlap(firstTimeframe, secondTimeframe))
					{
						firstTimeframe.Overlap = true;
						secondTimeframe.Overlap = true;
					}
				}
			}
		}

		private bool TwoTimeframesOverlap(TimeframeViewModel firstTimeframe, TimeframeViewModel secondTimeframe)
		{
			var firstTimeframesDaysIcons = firstTimeframe.DayOfWeekIcons
					.Where(x => x.IsSelected)
					.Select(x => x.DayOfWeek);

			var secondTimeframesDaysIcons = secondTimeframe.DayOfWeekIcons
					.Where(x => x.IsSelected)
					.Select(x => x.DayOfWeek);

			// Rows overlap only if they share at least one selected day.
			var intersection = firstTimeframesDaysIcons
				.Any(x => secondTimeframesDaysIcons.Contains(x));

			if (intersection)
			{
				// A row with no start time never overlaps.
				if (firstTimeframe.StartTime == null || secondTimeframe.StartTime == null)
				{
					return false;
				}

				// Rows with a start but no end are points in time; two of them overlap only when
				// their starts are equal.
				if (firstTimeframe.EndTime == null && secondTimeframe.EndTime == null)
				{
					return firstTimeframe.StartTime == secondTimeframe.StartTime;
				}

				if (firstTimeframe.EndTime == null)
				{
					// A point overlaps a range that contains it, ends included. A point at 60 or
					// at 120 overlaps the range 60 to 120.
					return firstTimeframe.StartTime >= secondTimeframe.StartTime
						&& firstTimeframe.StartTime <= secondTimeframe.EndTime;
				}

				if (secondTimeframe.EndTime == null)
				{
					return secondTimeframe.StartTime >= firstTimeframe.StartTime
						&& secondTimeframe.StartTime <= firstTimeframe.EndTime;
				}

				// Reversed ranges are left to the per-row end-before-start check.
				if (firstTimeframe.StartTime > firstTimeframe.EndTime || secondTimeframe.StartTime > secondTimeframe.EndTime)
				{
					return false;
				}

				// Ranges that only touch do not overlap: 0 to 60 and 60 to 120 pass, while 0 to 61
				// and 60 to 120 collide.
				if (firstTimeframe.StartTime < secondTimeframe.EndTime && secondTimeframe.StartTime < firstTimeframe.EndTime)
				{
					return true;
				}
			}

			return false;
		}
	}
}
