/*
 * Checks and confirms edits to schedule properties before saving, using the property id of the
 * held descriptor and the previous value passed in. Each public method first decides from the
 * property id whether it applies and returns true when it does not. Otherwise it inspects the held
 * Schedule, shows a message box on a problem and returns false. The overlap checks give
 * AreDaysOverlap a function that first clears the days of the targeted time frame. The two confirm
 * methods may, once the user agrees, write through TimeFrameDb with the shared command.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ZENBEZA.ConfigurationControl.Schedules.Entities;
using ZalvaRel.Configuration;
using ZENBEZA.Config;
using System.Data;

internal sealed class ScheduleValidator2 : IDisposable
{
    #region Private Members
    /// <summary>
    /// Command handed to TimeFrameDb in the confirm methods; Dispose leaves it to the caller.
    /// </summary>
    private IDbCommand _idbCommand;

    private Schedule _origSchedule;
    /// <summary>
    /// Its GetPropId decides which checks apply and which time frame is meant.
    /// </summary>
    private PropertySpecDescriptor _point;
    private int _sourceType;
    #endregion

    #region Constructor

    public ScheduleValidator2(IDbCommand idbCommand, PropertySpecDescriptor point, int sourceType,
        Schedule schedule)
    {
        this._idbCommand = idbCommand;
        this._point = point;
        this._sourceType = sourceType;
        this.SetSchedule(schedule);
    }
    #endregion

    #region Schedule Access

    public Schedule GetSchedule()
    {
        return this._origSchedule;
    }

    public void SetSchedule(Schedule schedule)
    {
        this._origSchedule = schedule;
    }

    public int GetScheduleId()
    {
        return this.GetSchedule().IdSchedule;
    }
    #endregion

    #region Public Execute


    /// <summary>
    /// Looking for a time frame that was not defined yet for this schedule. If so, no reason not to save changes.
    /// </summary>
    public bool ValidateDayOverlap(object oldValue)
    {
        string propIdStr = this._point.GetPropId;
        Regex rx = new Regex(@"^SDLID\d+$", RegexOptions.IgnoreCase);
        if (!rx.IsMatch(propIdStr))
        {
            return true; //validations is not necessary.
        }

        // A zero previous value skips the check; oldValue must hold a boxed int or the cast
        // throws.
        if ((int)oldValue == 0)
        {
            return true; //validations is not necessary.
        }

        int desiredTimeFrameID;
        // TryParse leaves the id at zero when the remaining text is not a number.
        int.TryParse(propIdStr.Substring(6), out desiredTimeFrameID);

        // Only the first empty active time frame may be edited; a one-day schedule with no empty
        // frame uses its first active frame instead.
        int? firstEmptyTimeFrameId = this.GetSchedule().FindFirstEmptyActiveTimeFrameIndex();


        if (firstEmptyTimeFrameId == null && this.GetSchedule().IsOneDaySchedule(null))
        {
            //there is no empty time frame. But its one day Schedule. So we can check thw "First Active" time frame.
            firstEmptyTimeFrameId = this.GetSchedule().FindFirstActiveTimeFrameIndex();
        }

        // If no target frame is found, the frame check is skipped and only the overlap check runs.
        if (firstEmptyTimeFrameId != null &&
            (desiredTimeFrameID != (int) firstEmptyTimeFrameId))
        {
            MessageBox.Show(null, CultureResources.GetString("Validation_Msg_WorkOnNextTimeFrame"),
                CultureResources.GetString("Validation_ConfSaveDlgCaption"), MessageBoxButtons.OK,
                MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, 0);
            return false;
        }

        // validate no days overlaps.
        Func<Schedule, Schedule> basicModificationOnSchedule = (schedule) =>
        {
            schedule.CleanTimeFrameDays(desiredTimeFrameID);
            return schedule;
        };

        // The overlap test runs on the schedule after the edited frame's days are cleared.
        if (this.GetSchedule().AreDaysOverlap(basicModificationOnSchedule))
        {
            MessageBox.Show(null, CultureResources.GetString("Validation_Msg_TimeDaysOverlap"),
                CultureResources.GetString("Validation_ConfSaveDlgCaption"), MessageBoxButtons.OK,
                MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, 0);
            return false;
        }
        return true;
    }

    public bool ValidateDayTimeFrame(object oldValue)
    {
        string propId = this._point.GetPropId;
        // Only property ids that name a day continue.
        var desiredDay = TimeFrame.FindMatchingDay(propId);
        if (desiredDay == null)
        {
            return true; //validations is not necessary.
        }
        if ((int)oldValue == 0) //The value doesnt change.
        {
            return true;
        }
        // A one-day schedule rejects any day change once the previous value is nonzero.
        if (this.GetSchedule().IsOneDaySchedule(null)) //cant remove or enter days if its a one day schedule.
        {
            MessageBox.Show(null, CultureResources.GetString("Validation_Msg_WorkOnNextTimeFrame"),
                CultureResources.GetString("Validation_ConfSaveDlgCaption"), MessageBoxButtons.OK,
                MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, 0);
            return false;
        }

        int desiredID;
        // Only the last character is parsed, so frame numbers here are single digits: an id ending
        // in 3 targets frame 3.
        int.TryParse(propId.Substring(propId.Length - 1), out desiredID);

        Func<Schedule, Schedule> basicModificationOnSchedule = (schedule) =>
        {
            schedule.CleanTimeFrameDays(desiredID);
            return schedule;
        };
        if (this.GetSchedule().AreDaysOverlap(basicModificationOnSchedule))
        {
            MessageBox.Show(null, CultureResources.GetString("Validation_Msg_TimeDaysOverlap"),
                CultureResources.GetString("Validation_ConfSaveDlgCaption"), MessageBoxButtons.OK,
                MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, 0);
            return false;
        }
        return true;
    }
    public bool ValidateDayRange(object oldValue)
    {
        string propId = this._point.GetPropId;
        // Applies when the id matches either of two patterns; oldValue is not consulted here.
        var rx = new Regex(StringTable.GetString2(908974354), RegexOptions.IgnoreCase);
        var rxEvent = new Regex(StringTable.GetString2(908974381), RegexOptions.IgnoreCase);
        if (!rx.IsMatch(propId) && !rxEvent.IsMatch(propId)) //not a time frame num point nor Event num
        {
            return true; //validations is not necessary.
        }
        int timeFrameNum;
        // Same single-digit parse from the last character as above.
        int.TryParse(propId.Substring(propId.Length - 1), out timeFrameNum);

        Func<Schedule, Schedule> basicModificationOnSchedule = (schedule) =>
        {
            schedule.CleanTimeFrameDays(timeFrameNum);
            return schedule;
        };
        if (this.GetSchedule().AreDaysOverlap(basicModificationOnSchedule))
        {
            MessageBox.Show(null, CultureResources.GetString("Validation_Msg_TimeDaysOverlap"),
                CultureResources.GetString("Validation_ConfSaveDlgCaption"), MessageBoxButtons.OK,
                MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, 0);
            return false;
        }
        return true;
    }
    public bool ConfirmTimeFrameRemoval(object oldValue)
    {
        string propIdStr = this._point.GetPropId;
        Regex rx = new Regex(@"^SDLID\d+$", RegexOptions.IgnoreCase);
        if (!rx.IsMatch(propIdStr))
        {
            return true; //validation isnt necessary.
        }

        if ((int)oldValue == 0)
        {
            return true; //validations is not necessary.
        }

        int timeFrameID;
        int.TryParse(propIdStr.Substring(6), out timeFrameID);

        TimeFrame oldDbTimeFrame = this.GetSchedule().GetTimeFrameById(timeFrameID);

        // A frame with all days disabled asks the user; on yes all schedule days are reset and
        // other day schedules disabled in the database, and on no the edit is refused.
        if (oldDbTimeFrame.AreAllDaysDisabledInTimeFrame(null))
        {
            //clean all days in the time frame
            DialogResult userDecision = MessageBox.Show(null,
                CultureResources.GetString("Schedule_Confimration_Msg_ContinueChangingTimeFrames"),
                CultureResources.GetString("Validation_ConfSaveDlgCaption"), MessageBoxButtons.YesNo,
                MessageBoxIcon.Question,
                MessageBoxDefaultButton.Button1, 0);
            if (userDecision == DialogResult.Yes)
            {
                TimeFrameDb.ResetScheduleDays(_idbCommand, this.GetScheduleId());
                TimeFrameDb.DisableOtherDaySchedules(_idbCommand, this.GetScheduleId(), timeFrameID);
            }
            else
            {
                return false;
            }
        }
        // Runs whether or not the prompt appeared, making the edited frame active for one-day
        // schedules.
        if (GetSchedule().IsOneDaySchedule(null))
        {
            TimeFrameDb.SetActiveTimeFrame(_idbCommand, this.GetScheduleId(), timeFrameID);
        }

        return true;
    }

    public bool ConfirmDayRemoval(object oldValue)
    {
        string propIdStr = this._point.GetPropId;
        var desiredDay = TimeFrame.FindMatchingDay(propIdStr);
        if (!desiredDay.HasValue)
        {
            return true; //validation is not necessary.
        }

        // Unlike the other checks, only a zero previous value goes on to confirmation.
        if ((int)oldValue != 0)
        {
            return true; //validations is not necessary.
        }

        int savedInDbTimeFrameIndex;
        int.TryParse(propIdStr.Substring(propIdStr.Length - 1), out savedInDbTimeFrameIndex);

        // desiredDay is nullable and its value carries its own Value, which is what is passed on.
        if (GetSchedule().GetTimeFrameById(savedInDbTimeFrameIndex).AreAllDaysDisabledInTimeFrame(desiredDay.Value.Value))
        {
            //clean all days in the time frame
            DialogResult userDecision = MessageBox.Show(null,
                CultureResources.GetString("Schedule_Confimration_Msg_ContinueChangingTimeFrames"),
                CultureResources.GetString("Validation_ConfSaveDlgCaption"), MessageBoxButtons.YesNo,
                MessageBoxIcon.Question,
                MessageBoxDefaultButton.Button1, 0);
            if (userDecision == DialogResult.Yes)
            {
                // Here other day schedules are disabled before the reset, the reverse of the order
                // in ConfirmTimeFrameRemoval.
                TimeFrameDb.DisableOtherDaySchedules(_idbCommand, this.GetScheduleId(), savedInDbTimeFrameIndex);
                TimeFrameDb.ResetScheduleDays(_idbCommand, this.GetScheduleId());
            }
            else
            {
                return false;
            }
        }

        return true;
    }

    private bool EvaluateDaysChanged(string propId)
    {
        // True when the id names a day.
        return TimeFrame.FindMatchingDay(propId).HasValue == true;
    }


    #endregion

    #region Implementation of IDisposable
    /// <summary>
    /// Only suppresses finalization; the command is not disposed here.
    /// </summary>
    public void Dispose()
    {
        System.GC.SuppressFinalize(this);
    }
    #endregion
}
