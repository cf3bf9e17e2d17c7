/*
 * Returns the trigger's start date as its single run, or null once the last run is later than it.
 */
using System;
using Scheduler.Config;

internal sealed class OnceRule : TriggerRuleBase
{
    internal OnceRule(Trigger trigger, DateTime lastExceutionTime) : base(trigger, lastExceutionTime) { }

    internal override Nullable<DateTime> ComputeNextRun()
    {
        if(GetStartTime() > Trigger.StartDate)
            return null;// Expired triggers

        return Trigger.StartDate;
    }
}
