// Joined from EvteTix 012 (DataEditDialog.cs, ScheduleValidator) into the BraleNix family as ScheduleUsageValidator, the
// name AtsDeviceConfigurator's schedule checks give it (Validate is 012's ValidateChange); its slot count is BraleNix's
// ScheduleInfoBuilder.MaxTimeFrames; the property names are 012's; its three writes go to BraleNix's schedule tables
// (SCHEDULE_TIMEFRAMES, SCHEDULES of 051 Scripts/1.0.sql), where 012's name tables of its own.
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using BraleNix.Config;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

internal sealed class ScheduleUsageValidator : IDisposable
{
    private readonly IDbCommand _dbCmd;
    private readonly PropertySpecDescriptor _prop;
    private readonly IList<long> lstSubSystems;
    private readonly int _idArm;
    private BraleNix.ConfigurationControl.Schedules.Entities.Schedule _schedule;

    public ScheduleUsageValidator(IDbCommand dbCmd, PropertySpecDescriptor propertySpecDescriptor, IList<long> subSystems, BraleNix.ConfigurationControl.Schedules.Entities.Schedule schedule)
    {
        _dbCmd = dbCmd;
        _prop = propertySpecDescriptor;
        lstSubSystems = subSystems;
        SetSchedule(schedule);
    }

    public BraleNix.ConfigurationControl.Schedules.Entities.Schedule GetSchedule()
    {
        return _schedule;
    }

    public void SetSchedule(BraleNix.ConfigurationControl.Schedules.Entities.Schedule schedule)
    {
        _schedule = schedule;
    }

    public int GetScheduleId()
    {
        return GetSchedule().IdSchedule;
    }

    /// <summary>
    /// Only properties matching @"^armSchedule(Start|End)Date" or armScheduleEnableN are checked; every
    /// other property passes.
    /// </summary>
    public bool Validate(object proposedValue)
    {
        if (System.Text.RegularExpressions.Regex.IsMatch(_prop.GetPropId, @"^armSchedule(Start|End)Date", System.Text.RegularExpressions.RegexOptions.IgnoreCase) == false &&
            System.Text.RegularExpressions.Regex.IsMatch(_prop.GetPropId, @"^armScheduleEnable\d", System.Text.RegularExpressions.RegexOptions.IgnoreCase) == false)
            return true;

        Func<BraleNix.ConfigurationControl.Schedules.Entities.Schedule, BraleNix.ConfigurationControl.Schedules.Entities.Schedule> defaultFunc = s => { s.ResetToDefault(); return s; };
        // With a one-day schedule that has an active time frame, the user must confirm. Yes
        // disables every other frame, enables the found one and then sets default_ on the
        // schedule. No rejects the change.
        if (GetSchedule().IsOneDaySchedule(defaultFunc))
        {
            var resFindTimeFrameIdx = GetSchedule().FindFirstActiveTimeFrameIndex();
            if (resFindTimeFrameIdx.HasValue)
            {
                if (MessageBox.Show(null, CultureResources.GetString("DisableTimeframeMessage"), CultureResources.GetString("MessageBoxTitle"),
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                {
                    ClearOtherTimeFrames(_dbCmd, GetScheduleId(), resFindTimeFrameIdx.Value); // disable all except specifed 
                    UpdateTimeFrame(_dbCmd, GetScheduleId(), resFindTimeFrameIdx.Value);
                    DeleteTimeFrame(_dbCmd, GetScheduleId());
                }
                else
                    return false;
            }
        }
        return true;
    }

    public void Dispose()
    {
        GC.SuppressFinalize(this);
    }


    /// <summary>
    /// Runs one UPDATE per frame id from 1 to MaxTimeFrames and skips only skipTimeFrame. A
    /// skipTimeFrame outside that range disables every frame.
    /// </summary>
    public static void ClearOtherTimeFrames(IDbCommand activeDbCommand, int idSchedule, int skipTimeFrame)
    {
        const string sql =
            "UPDATE SCHEDULE_TIMEFRAMES SET ACTIVE = 0 WHERE ID_SCHEDULE = @idschedule AND TIMEFRAMEID = @idtimeframe";

        for (int i = 1; i <= ScheduleInfoBuilder.MaxTimeFrames; i++)
        {
            if (i == skipTimeFrame)
                continue;
            activeDbCommand.Parameters.Clear();
            activeDbCommand.AddParameter("@idschedule", DbType.Int32).Value = idSchedule;
            activeDbCommand.AddParameter("@idtimeframe", DbType.Int32).Value = i;
            DBMgr.ModifyData(activeDbCommand, sql);
        }
    }

    public static void UpdateTimeFrame(IDbCommand activeDbCmd, int idSchedule, int timeFrameId)
    {
        const string sql =
            "UPDATE SCHEDULE_TIMEFRAMES SET ACTIVE = 1 WHERE ID_SCHEDULE = @idschedule AND TIMEFRAMEID = @idtimeframe";
        activeDbCmd.Parameters.Clear();
        activeDbCmd.AddParameter("@idschedule", DbType.Int32).Value = idSchedule;
        activeDbCmd.AddParameter("@idtimeframe", DbType.Int32).Value = timeFrameId;
        DBMgr.ModifyData(activeDbCmd, sql);
      }
    /// <summary>
    /// Despite the name, this marks the schedule row as reset to its default (DEFAULT_ = 1) and deletes no rows.
    /// </summary>
    public static void DeleteTimeFrame(IDbCommand activeDbCommand, int idSchedule)
    {
        const string sql =
            "UPDATE SCHEDULES SET DEFAULT_ = 1 WHERE ID_SCHEDULE = @idschedule";
        activeDbCommand.Parameters.Clear();
        activeDbCommand.AddParameter("@idschedule", DbType.Int32).Value = idSchedule;
        DBMgr.ModifyData(activeDbCommand, sql);

    }

}
