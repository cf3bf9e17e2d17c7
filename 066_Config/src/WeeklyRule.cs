/*
 * Finds the soonest configured weekday, at the start date's local time of day, on or after the
 * later of the last run and StartDate, or null if none is configured or it passes an enabled end
 * date.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Scheduler.Config;

internal sealed class WeeklyRule : TriggerRuleBase
{
    private TimeSpan OneWeek = new TimeSpan(7, 0, 0, 0);

    internal WeeklyRule(Trigger trigger, DateTime lastExceutionTime) : base(trigger, lastExceutionTime) { }

    internal override Nullable<DateTime> ComputeNextRun()
    {
        DateTime Now = GetStartTime();
        if(Now > Trigger.EndDate && Trigger.EnabledEndDate)
            return null;// Expired triggers

        if(Now < Trigger.StartDate)
            Now = Trigger.StartDate;// Initialize the trigger

        DateTime StartDate = Trigger.StartDate;
        List<DateTime> List = new List<DateTime>();
        foreach(Int32 d in Trigger.ScheduleByDaysOfWeek)
        {
            StartDate = Now.ToLocalTime();
            // The offset within the current local week can be negative; e.g. Wednesday (3) minus
            // Friday (5) gives -2.
            Int32 ADays = d - (Int32)StartDate.DayOfWeek;
            // The offset is applied to that same local date, at the trigger's local time of day.
            DateTime aTime = StartDate.Date.Add(Trigger.StartDate.ToLocalTime().TimeOfDay).AddDays(ADays).ToUniversalTime();
            // A candidate earlier than Now moves one week ahead, while one equal to Now is kept.
            if(aTime < Now)
                aTime = aTime.AddDays(7);
            List.Add(aTime);
        }

        if(List.Count == 0)
            return null;

        DateTime MinTime = List.Min();
        if(MinTime > Trigger.EndDate && Trigger.EnabledEndDate)
            return null;

        return MinTime;
    }
}
