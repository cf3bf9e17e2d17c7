/*
 * Holds a trigger and its last run time, exposed by GetStartTime, from which each subclass's
 * ComputeNextRun derives the next run or null.
 */
using System;
using Scheduler.Config;

internal abstract class TriggerRuleBase
{
    internal readonly Trigger Trigger;
    private DateTime LastExceutionTime;

    internal TriggerRuleBase(Trigger trigger, DateTime lastExceutionTime)
    {
        Trigger = trigger;
        LastExceutionTime = lastExceutionTime;
    }

    internal DateTime GetStartTime()
    {
        return LastExceutionTime;
    }

    internal abstract Nullable<DateTime> ComputeNextRun();
}
