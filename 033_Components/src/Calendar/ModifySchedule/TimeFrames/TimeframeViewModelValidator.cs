/*
 * Validates one time frame with a single rule on IsValid. The rule combines its checks with
 * FirstFailed in this order: a day selected, start within 0 to 1439, start present when an end is
 * set, end empty or within 1 to 1440, start before end, and no overlap with another row.
 */
using System;
using System.Linq;
using Components.Framework.Validation;

namespace Components.Calendar.ModifySchedule.TimeFrames
{
	internal sealed class TimeframeViewModelValidator : ValidatorBase<TimeframeViewModel>
	{
		public TimeframeViewModelValidator()
		{
			var mustExistRule = Predicate(m => m.DayOfWeekIcons.Any(day => day.IsSelected),
				CalendarRes.ValidationMessage_TimeframeWithNoDaySelected);

			// OnlyWhen skips a check when its condition is false. An end without a start fails
			// startTimeNotBlank, while a start without an end passes every time check.
			var startTimeInRange = Predicate(m => 0 <= m.StartTime && m.StartTime <= 1439,
				CalendarRes.ValidationMessage_StartTimeInRange)
				.OnlyWhen(Is(m => m.StartTime.HasValue));

			var startTimeNotBlank = Predicate(m => m.StartTime.HasValue,
				 CalendarRes.ValidationMessage_EmptyStartTime)
				 .OnlyWhen(Is(m => m.EndTime.HasValue));

			var endTimeInRange = Predicate(m => (m.EndTime is null) || (1 <= m.EndTime && m.EndTime <= 1440),
				CalendarRes.ValidationMessage_EndTimeInRange);

			var endTimeNotBeforeStartTime = Predicate(m => m.StartTime < m.EndTime,
				CalendarRes.ValidationMessage_EndTimeBeforeStartTime)
				.OnlyWhen(Is(m => m.EndTime.HasValue));

			var doesNotOverlapOthers = Predicate(m => m.Overlap == false,
				CalendarRes.ValidationMessage_TimeframeOverlapAnother);

			AddPropertyRule(m => m.IsValid, FirstFailed(
				mustExistRule,
				startTimeInRange,
				startTimeNotBlank,
				endTimeInRange,
				endTimeNotBeforeStartTime,
				doesNotOverlapOthers));
		}
	}
}
