/*
 * Computes the next run for a trigger that repeats every 24 hours from its start date, or null
 * once past an enabled end date.
 */
using System;
using Scheduler.Config;

internal sealed class HourlyRule : TriggerRuleBase
{
    internal HourlyRule(Trigger trigger, DateTime lastExceutionTime) : base(trigger, lastExceutionTime) { }

    internal override Nullable<DateTime> ComputeNextRun()
    {
        if(GetStartTime() > Trigger.EndDate && Trigger.EnabledEndDate)
            return null;// Expired triggers

        if(GetStartTime() < Trigger.StartDate)
            return Trigger.StartDate;// Initialize the trigger

        DateTime Now = GetStartTime();
        TimeSpan SubOne = Now.Subtract(Trigger.StartDate);
        // Hours left until the next 24-hour mark counted from StartDate; e.g. 10 hours elapsed
        // gives 14, and an exact multiple gives a full 24.
        double A = 24 - (SubOne.TotalHours % 24);
        DateTime AddDates = DateTime.SpecifyKind(GetStartTime().AddHours(A), DateTimeKind.Utc);
        if(AddDates > Trigger.EndDate && Trigger.EnabledEndDate)
            return null;// Expired triggers

        return AddDates;
    }
}
