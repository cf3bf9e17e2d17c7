// Joined from EvteTix 012 (DataEditDialog.cs, TimeFrameValidator) into the BraleNix family as ScheduleConsistencyValidator,
// the name AtsDeviceConfigurator's schedule checks give it: CheckStart (a time frame enabled), CheckDays (a day enabled)
// and CheckEnd (a frame's start or stop time) are 012's ValidateTimeFrameChange, ValidateDayChange and
// ValidateOverlapChange; CheckHolidays and CheckExceptions, the two that may ask and write, are 012's
// ValidateEmptyTimeFrame and ValidateDayDisable.
using System;
using System.Data;
using System.Windows.Forms;
using BraleNix.Config;
using ZalvaRel.Configuration;

internal sealed class ScheduleConsistencyValidator : IDisposable
{
    private IDbCommand _dbCmd;
    private PropertySpecDescriptor _prop;
    private int _idArm;
    private BraleNix.ConfigurationControl.Schedules.Entities.Schedule _schedule;

    public ScheduleConsistencyValidator(IDbCommand dbCmd, PropertySpecDescriptor prop, int idArm, BraleNix.ConfigurationControl.Schedules.Entities.Schedule schedule)
    {
        _dbCmd = dbCmd;
        _prop = prop;
        _idArm = idArm;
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
    /// Disabling (a value of 0) and properties other than armScheduleEnableN always pass.
    /// </summary>
    public bool CheckStart(object proposedValue)
    {
        var propId = _prop.GetPropId;
        var rg = new System.Text.RegularExpressions.Regex(@"^armScheduleEnable\d", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        if (rg.IsMatch(propId) == false)
            return true;

        if ((Int32)proposedValue == 0)
            return true;

        int pvalue;
        int.TryParse(propId.Substring(propId.Length-1), out pvalue);
        var findResult = GetSchedule().FindFirstEmptyActiveTimeFrameIndex();
        // If no empty active frame is found on a one-day schedule, the first active frame becomes
        // the only one allowed.
        if (!findResult.HasValue && GetSchedule().IsOneDaySchedule(null))
            findResult = GetSchedule().FindFirstActiveTimeFrameIndex();

        if (findResult.HasValue && pvalue != findResult)
        {
            MessageBox.Show(null, CultureResources.GetString("ExceedTimeframesLimitMessage"),
            CultureResources.GetString("MessageBoxTitle"), MessageBoxButtons.OK, MessageBoxIcon.Error,
            MessageBoxDefaultButton.Button1);
            return false;
        }

        Func<BraleNix.ConfigurationControl.Schedules.Entities.Schedule, BraleNix.ConfigurationControl.Schedules.Entities.Schedule> setDefaults = s => { s.AddFirstTimeFrameHoursAllDaysToStartAt(pvalue); return s; };
        // The overlap check runs on a copy with the new frame's hours applied through setDefaults.
        if (GetSchedule().AreDaysOverlap(setDefaults))
        {
            MessageBox.Show(null, CultureResources.GetString("TimeframeOverlappingMessage"),
            CultureResources.GetString("MessageBoxTitle"), MessageBoxButtons.OK, MessageBoxIcon.Error,
            MessageBoxDefaultButton.Button1);
            return false;
        }
        return true;
    }

    public bool CheckDays(object proposedValue)
    {
        var propId = _prop.GetPropId;
        var upDay = BraleNix.ConfigurationControl.Schedules.Entities.TimeFrame.FindMatchingDay(propId);

        if (upDay.HasValue == false)
            return true;

        if ((Int32)proposedValue == 0)
            return true;

        // On a one-day schedule, enabling any further day is refused.
        if (GetSchedule().IsOneDaySchedule(null))
        {
            MessageBox.Show(null, CultureResources.GetString("ExceedTimeframesLimitMessage"),
            CultureResources.GetString("MessageBoxTitle"), MessageBoxButtons.OK, MessageBoxIcon.Error,
            MessageBoxDefaultButton.Button1);
            return false;
        }

        int timeFrameID;
        // The frame id is taken from the last character only, so only ids 0 to 9 can be named. A
        // non-digit gives 0.
        int.TryParse(propId[propId.Length-1].ToString(), out timeFrameID);

        Func<BraleNix.ConfigurationControl.Schedules.Entities.Schedule, BraleNix.ConfigurationControl.Schedules.Entities.Schedule> setDefaults = s => { s.AddTimeFrameFromStartTime(timeFrameID, upDay.Value.Value); return s; };

        if (GetSchedule().AreDaysOverlap(setDefaults))
        {
            MessageBox.Show(null, CultureResources.GetString("TimeframeOverlappingMessage"),
            CultureResources.GetString("MessageBoxTitle"), MessageBoxButtons.OK, MessageBoxIcon.Error,
            MessageBoxDefaultButton.Button1);
            return false;
        }
        return true;
    }

    public bool CheckEnd(object proposedValue)
    {
        var propId = _prop.GetPropId;

        // Start and stop properties both run the same overlap check.
        var rg = new System.Text.RegularExpressions.Regex(@"^armScheduleStart\d", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        var rg1 = new System.Text.RegularExpressions.Regex(@"^armScheduleStop\d", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        if (rg.IsMatch(propId) == false &&  rg1.IsMatch(propId) == false)
            return true;

        int timeFrameID;
        int.TryParse(propId.Substring(propId.Length-1), out timeFrameID);

        Func<BraleNix.ConfigurationControl.Schedules.Entities.Schedule, BraleNix.ConfigurationControl.Schedules.Entities.Schedule> setDefaults = s => { s.AddTimeFrameToStopAt(timeFrameID); return s; };
        if (GetSchedule().AreDaysOverlap(setDefaults))
        {
            MessageBox.Show(null, CultureResources.GetString("TimeframeOverlappingMessage"),
            CultureResources.GetString("MessageBoxTitle"), MessageBoxButtons.OK, MessageBoxIcon.Error, 
            MessageBoxDefaultButton.Button1);
            return false;
        }
        return true;
    }

    public bool CheckHolidays(object proposedValue)
    {
        var propId = _prop.GetPropId;
        var rg = new System.Text.RegularExpressions.Regex(@"^armScheduleEnable\d", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

        if (rg.IsMatch(propId) == false)
            return true;

        if ((Int32)proposedValue == 0)
            return true;

        int idTimeFrame;
        int.TryParse(propId.Substring(propId.Length-1), out idTimeFrame);

        // Enabling a frame that has every day switched off asks for confirmation. Yes sets
        // default_ and then disables the other frames. No rejects the change.
        if (GetSchedule().GetTimeFrameById(idTimeFrame).AreAllDaysDisabledInTimeFrame(null))
        {
            if (MessageBox.Show(null, CultureResources.GetString("DisableTimeframeMessage"), CultureResources.GetString("MessageBoxTitle"),
                MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
            {
                ScheduleUsageValidator.DeleteTimeFrame(_dbCmd, GetScheduleId());
                ScheduleUsageValidator.ClearOtherTimeFrames(_dbCmd, GetScheduleId(), idTimeFrame); // disable all except specifed 
            }
            else
                return false;
        }

        // On a one-day schedule the chosen frame is also enabled in the database.
        if (GetSchedule().IsOneDaySchedule(null))
            ScheduleUsageValidator.UpdateTimeFrame(_dbCmd, GetScheduleId(), idTimeFrame);
        return true;
    }

    public bool CheckExceptions(object proposedValue)
    {
        var propId = _prop.GetPropId;
        var dayByComma = BraleNix.ConfigurationControl.Schedules.Entities.TimeFrame.FindMatchingDay(propId);

        if (dayByComma.HasValue == false)
            return true;

        // Only turning a day off is checked. If it is the last enabled day of its frame, the same
        // confirmation as above applies.
        if ((int)proposedValue == 0)
        {
            int idTimeFrame;
            int.TryParse(propId[propId.Length-1].ToString(), out idTimeFrame);

            if (GetSchedule().GetTimeFrameById(idTimeFrame).AreAllDaysDisabledInTimeFrame(dayByComma.Value.Value))
            {
                if (MessageBox.Show(null, CultureResources.GetString("DisableTimeframeMessage"), CultureResources.GetString("MessageBoxTitle"),
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                {
                    ScheduleUsageValidator.ClearOtherTimeFrames(_dbCmd, GetScheduleId(), idTimeFrame); // disable all except specifed 
                    ScheduleUsageValidator.DeleteTimeFrame(_dbCmd, GetScheduleId());
                }
                else
                    return false;
            }
        }
        return true;
    }

    bool IsFullRange(string hrs)
    {
        return BraleNix.ConfigurationControl.Schedules.Entities.TimeFrame.FindMatchingDay(hrs).HasValue;
    }

    public void Dispose()
    {
        GC.SuppressFinalize(this);
    }
}
