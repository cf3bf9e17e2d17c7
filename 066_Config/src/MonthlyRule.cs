/*
 * Picks the earliest upcoming run across all configured month and day-of-month pairs, at the start
 * date's local time of day, then checks an enabled end date and returns it in UTC. Day 0 means the
 * month's last day.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Scheduler.Config;

internal sealed class MonthlyRule : TriggerRuleBase
{
    internal MonthlyRule(Trigger trigger, DateTime lastExceutionTime) : base(trigger, lastExceutionTime) { }

    internal override Nullable<DateTime> ComputeNextRun()
    {
        if(Trigger.EnabledEndDate && GetStartTime() > Trigger.EndDate)
            return null;// Expired triggers

        // Searching starts from the later of the last run and StartDate, in that time's local
        // year.
        DateTime StartDate = GetStartTime() < Trigger.StartDate ? Trigger.StartDate : GetStartTime();
        DateTime Now = StartDate.ToLocalTime(); // UTC to Local
        StartDate = Trigger.StartDate;
        DateTime TriggerNow = StartDate.ToLocalTime(); // UTC to Local
        Int32 Year = Now.Year;

        Int32 h = TriggerNow.Hour;
        Int32 m = TriggerNow.Minute;
        Int32 s = TriggerNow.Second;

        List<DateTime> list = new List<DateTime>();
        foreach(Int32 month in Trigger.ScheduleByMonths)
        {
            foreach(Int32 dm in Trigger.ScheduleByDaysOfMonth)
            {
                Int32 k = dm;
                // A day too large for this month in that year drops the pair, e.g. 29 for February
                // in a non-leap year.
                if(k > DateTime.DaysInMonth(Year, month))
                    continue;

                if(k == 0)
                    k = DateTime.DaysInMonth(Year, month);

                DateTime time = new DateTime(Year, month, k, h, m, s, DateTimeKind.Local);
                if(time < Now)
                {
                    Int32 year = Year;
                    // A passed date moves ahead a year; fixed days keep moving until they fit, so
                    // February 29 waits for a leap year.
                    do
                    {
                        year++;
                    } while(dm != 0 && k > DateTime.DaysInMonth(year, month));
                    if(dm == 0)
                        k = DateTime.DaysInMonth(year, month);
                    time = new DateTime(year, month, k, h, m, s, DateTimeKind.Local);
                }
                list.Add(time);
            }
        }

        if(list.Count == 0)
            return null;

        {
            DateTime TimeMin = list.Min();
            if(Trigger.EnabledEndDate && TimeMin > Trigger.EndDate)
                return null; // Expired triggers

            return TimeMin.ToUniversalTime();
        }
    }
}
