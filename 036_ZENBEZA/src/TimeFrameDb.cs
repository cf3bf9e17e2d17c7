/*
 * Asks the user to confirm a rest-process setpoint change on a one-day schedule and, if they
 * agree, rewrites the schedule rows. ConfirmOneDayChange returns true at once for property ids
 * that do not match the rest-process patterns. For a one-day schedule with an active time frame,
 * it asks Yes/No. Yes runs three SQL statements in order: delete the other day rules, clear the
 * set value on the kept rule, then clear it on inactive rows. No returns false so the caller can
 * cancel the change.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ZENBEZA.ConfigurationControl.Schedules.Entities;
using ZENBEZA.Config;
using ZalvaRel.Configuration;

internal sealed class TimeFrameDb : IDisposable
{
    private readonly IDbCommand dbCommand;
    private readonly PropertySpecDescriptor pd;
    private readonly IList<long> lineIds;
    private readonly int recordSetId;
    private ZENBEZA.ConfigurationControl.Schedules.Entities.Schedule schedule;

    public TimeFrameDb(
        IDbCommand dbCommand, 
        PropertySpecDescriptor pd, 
        IList<long> lineIds, 
        ZENBEZA.ConfigurationControl.Schedules.Entities.Schedule schedule)
    {
        this.dbCommand = dbCommand;
        this.pd = pd;
        this.lineIds = lineIds;
        this.SetSchedule(schedule);
    }

    public ZENBEZA.ConfigurationControl.Schedules.Entities.Schedule GetSchedule()
    {
        return this.schedule;
    }

    public void SetSchedule(ZENBEZA.ConfigurationControl.Schedules.Entities.Schedule value)
    {
        this.schedule = value;
    }

    public Int32 GetScheduleId()
    {
        return this.GetSchedule().IdSchedule;
    }



    /// <summary>
    /// Returns true to let the change proceed and false when the user declines the reset.
    /// </summary>
    public bool ConfirmOneDayChange(Object val)
    {
        var propertyId = this.pd.GetPropId;
        // Both patterns ignore case and need at least one character between the prefix and "spvar"
        // plus digits. "RestProcess1SpVar2" matches, but "restprocessspvar2" does not.
        var idRegex = new Regex(@"^restprocess.+spvar\d+", RegexOptions.IgnoreCase);
        var altIdRegex = new Regex(@"^processrest.+spvar\d+", RegexOptions.IgnoreCase);

        if (!idRegex.IsMatch(propertyId) && !altIdRegex.IsMatch(propertyId))
        {
            return true;
        }

        // By this point propertyId is known to match, so the delegate returns the schedule it is
        // given.
        var matchIsModifyingRestProcessOrProcessRest = new Func<Schedule, Schedule>(
                     (oldSched) =>
                     {
                         if (idRegex.IsMatch(propertyId) || altIdRegex.IsMatch(propertyId))
                         {
                             return oldSched; // Yes I am modifying it. continue.
                         }

                         return null; // No, signal to skip: we are not restprocess or processrest. we're done.
                     });

        if (this.GetSchedule().IsOneDaySchedule(matchIsModifyingRestProcessOrProcessRest))
        {
            // With no active time frame there is nothing to reset, so the method falls through to
            // true without asking.
            int? firstActiveRule = this.GetSchedule().FindFirstActiveTimeFrameIndex();
            if (firstActiveRule.HasValue)
            {
                var yn = CultureResources.GetString("Message_ActioningFieldWillResetSchedule");

                if (MessageBox.Show(
                    null, yn, 
                    CultureResources.GetString("RestScheduleActioningMessageBoxCaption"), 
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    // The order matters: the other rules are deleted first, then the kept rule is
                    // cleared, then the inactive rows.
                    DisableOtherDaySchedules(this.dbCommand, this.GetScheduleId(), firstActiveRule.Value);
                    SetActiveTimeFrame(this.dbCommand, this.GetScheduleId(), firstActiveRule.Value);
                    ResetScheduleDays(this.dbCommand, this.GetScheduleId());
                }
                else
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Holds nothing to release; dbCommand belongs to the caller and is not disposed here.
    /// </summary>
    public void Dispose()
    {
        GC.SuppressFinalize(this);
    }


    /// <summary>
    /// Deletes all time frames EXCEPT for the first active time frame.
    /// </summary>
    /// <param name="command"></param>
    /// <param name="scheduleId"></param>
    /// <param name="firstActiveRule"></param>
    public static void DisableOtherDaySchedules(IDbCommand command, Int32 scheduleId, int firstActiveRule)
    {
        // DayRule runs from 1 to 4. With firstActiveRule 2, rules 1, 3 and 4 are deleted; a value
        // outside 1 to 4 deletes all four.
        string deleteFormat = "DELETE FROM y_rest_schedule WHERE ScheduleID = {0} AND DayRule = {1}";

        for (int i = 1; i <= 4; i++)
        {
            if (i != firstActiveRule) // skip the first active rule
            {
                string delete = string.Format(deleteFormat, scheduleId, i);

                DBMgr.ModifyData(command, delete);
            }
        }
    }

    /// <summary>
    /// Clears IDSetValue only on the row for the kept day rule.
    /// </summary>
    public static void SetActiveTimeFrame(IDbCommand command, Int32 scheduleId, int firstActiveRule)
    {
        string updateFormat = string.Format(
            "UPDATE y_rest_schedule SET IDSetValue = 0 WHERE ScheduleID = {0} and DayRule = {1}", scheduleId, firstActiveRule);
        DBMgr.ModifyData(command, updateFormat);
    }

    /// <summary>
    /// Clears IDSetValue on every inactive row of the schedule, whatever its DayRule.
    /// </summary>
    public static void ResetScheduleDays(IDbCommand command, Int32 scheduleId)
    {
        // this is run after removing actions from the active time frames.
        string updateFormat = string.Format(
            "UPDATE y_rest_schedule SET IDSetValue = 0 WHERE ScheduleID = {0} and Active = 0", scheduleId);
        DBMgr.ModifyData(command, updateFormat);
    }
}
