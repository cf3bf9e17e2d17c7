// Joined from EvteTix 012 (CalendarEventService.cs; SpecialDayCalendarRepository from its ValidityPeriod.cs) into the
// BraleNix family: the calendar editor's events for one panel (ContextMenuActions.ShowExternalCalendarEditor). The
// schedules are ScheduleStore's over ScheduleInfoBuilder; the special-day calendars are the panel's named special days
// (SCHE_SPECIALDAYS) with their days in CalendarDataAccess (SCHE_CALENDAR); the changed records are BraleNix's
// schedule and point calendar devices (012's MINETECSchedule, MINETECCalendar).
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BraleNix.ConfigurationControl.ExternalCalendar;
using BraleNix.Utilities;
using Components.Api.Infrastructure;
using Components.Api.Models;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

/// <summary>
/// Wraps schedule and special-day access for a panel and records which indexes changed so CommitChanges can clear their
/// device records.
/// </summary>
internal sealed class CalendarEventService : IMINETECCalendarEvent
{
    private readonly ScheduleInfoBuilder _scheduleHandler;
    private readonly SpecialDayCalendarRepository _specialDay;
    private readonly ScheduleStore _specialHandler;
    private int _panelID;
    private TypeMaker _typeMaker;
    private IDbConnection _dbConnection;
    private List<int> _scheduleList;
    private List<int> _specialList;
    /// <summary>
    /// When true, every change method returns false and CommitChanges does nothing, so the calendar is read-only.
    /// </summary>
    private readonly bool _callingFromIO10;

    public CalendarEventService(IUdFailureLog log, int panelID, TypeMaker typeMaker, IDbConnection dbConnection, bool callingFromIO10)
    {
        SetConnection(dbConnection);
        SetTypeMaker(typeMaker);
        SetCalendarId(panelID);
        _scheduleHandler = new ScheduleInfoBuilder(log, panelID, typeMaker, dbConnection);
        _specialDay = new SpecialDayCalendarRepository(log, panelID, dbConnection);
        // Set up after the setters, because it reads the calendar id and connection through them.
        _specialHandler = new ScheduleStore(log, GetCalendarId(), GetConnection(), _scheduleHandler);
        SetScheduleChanges(new List<int>());
        SetSpecialDayChanges(new List<int>());
        _callingFromIO10 = callingFromIO10;
    }

    public int GetCalendarId()
    {
        return _panelID;
    }

    private void SetCalendarId(int value)
    {
        _panelID = value;
    }

    public TypeMaker GetTypeMaker()
    {
        return _typeMaker;
    }

    private void SetTypeMaker(TypeMaker value)
    {
        _typeMaker = value;
    }

    public IDbConnection GetConnection()
    {
        return _dbConnection;
    }

    private void SetConnection(IDbConnection value)
    {
        _dbConnection = value;
    }

    public List<int> GetScheduleChanges()
    {
        return _scheduleList;
    }

    private void SetScheduleChanges(List<int> value)
    {
        _scheduleList = value;
    }

    public List<int> GetSpecialDayChanges()
    {
        return _specialList;
    }

    private void SetSpecialDayChanges(List<int> value)
    {
        _specialList = value;
    }

    public Dictionary<int, ActionInfo> GetActionInfo()
    {
        return _scheduleHandler.BuildActionMap();
    }

    public ScheduleInfo GetScheduleInfo()
    {
        return _scheduleHandler.CreateScheduleInfo();
    }

    public Dictionary<int, Schedule> GetSchedules()
    {
        return _specialHandler.LoadSchedules();
    }

    public bool DeleteSchedule(int scheduleIndex)
    {
        if (_callingFromIO10)
        {
            return false;
        }
        // The index is recorded before the store call, so it stays in the list even if the delete fails.
        GetScheduleChanges().Add(scheduleIndex);
        return _specialHandler.DeleteSchedule(scheduleIndex);
    }

    public bool InsertSchedule(Schedule scheduleInfo)
    {
        if (_callingFromIO10)
        {
            return false;
        }
        GetScheduleChanges().Add(scheduleInfo.Index);
        return _specialHandler.WriteData(scheduleInfo);
    }

    public bool ModifySchedule(int originScheduleIdx, Schedule newSchedule)
    {
        if (_callingFromIO10)
        {
            return false;
        }
        // Each call records its own index. The insert is only attempted when the delete
        // succeeded, and the outcome is returned.
        if (!DeleteSchedule(originScheduleIdx))
        {
            return false;
        }
        return InsertSchedule(newSchedule);
    }

    public bool DeleteSpecialDay(int day)
    {
        if (_callingFromIO10)
        {
            return false;
        }
        GetSpecialDayChanges().Add(day);
        return _scheduleHandler.DeleteSpecialDay(day);
    }

    public bool InsertSpecialDay(int day, string scheduleName)
    {
        if (_callingFromIO10)
        {
            return false;
        }
        GetSpecialDayChanges().Add(day);
        return _scheduleHandler.SaveSpecialDay(scheduleName, day);
    }

    public List<SpecialDayCalendar> GetSpecialDayCalendar()
    {
        return _specialDay.LoadSpecialDays();
    }

    public bool ModifySpecialDayCalendar(SpecialDayCalendar calendarInfo)
    {
        if (_callingFromIO10)
        {
            return false;
        }
        GetSpecialDayChanges().Add(calendarInfo.Index);
        return _specialDay.TrySave(calendarInfo);
    }

    public void CommitChanges()
    {
        if (_callingFromIO10)
        {
            return;
        }
        // A command is created from the connection and disposed after the commit.
        using (IDbCommand dbCmd = GetConnection().CreateCommand())
        {
            if (!GetScheduleChanges().IsNullOrEmpty())
            {
                // If any schedule changed, the door group schedule cells are cleared for the whole panel before the
                // device records are removed.
                DoorGroupScheduleCells.DeleteSchedule(dbCmd, GetCalendarId());
                // The lists are not cleared after a commit, so committing again repeats the same deletes.
                foreach (int item in GetScheduleChanges())
                {
                    DeviceDataCleaner.DeleteDeviceRecords(GetCalendarId(), ATSDevices.Schedule, item, dbCmd);
                }
            }
            if (!GetSpecialDayChanges().IsNullOrEmpty())
            {
                foreach (int item in GetSpecialDayChanges())
                {
                    DeviceDataCleaner.DeleteDeviceRecords(GetCalendarId(), ATSDevices.PointCalendar, item, dbCmd);
                }
            }
        }
    }
}

internal sealed class SpecialDayCalendarRepository
{
    private readonly IUdFailureLog oFailureLog;
    private readonly int objTypeIdx;
    private readonly IDbConnection conn;

    public SpecialDayCalendarRepository(IUdFailureLog oFailureLog, int objTypeInfo, IDbConnection connection)
    {
        this.oFailureLog = oFailureLog;
        this.objTypeIdx = objTypeInfo;
        this.conn = connection;
    }

    /// <summary>
    /// Each calendar is keyed by the index of its special day, with the days of the 2016 calendar year it holds.
    /// </summary>
    public List<SpecialDayCalendar> LoadSpecialDays()
    {
        using (IDbCommand cmdFind = this.conn.CreateCommand())
        {
            return LoadNamedDays(cmdFind)
                .Select(d => new SpecialDayCalendar(d.IdIndex, CalendarDataAccess.LoadCalendarDays(cmdFind, d.IdSpecialDay)
                    .Select(r => new KeyValuePair<int, bool>(r.DayMonth.GetDayOfYear(), r.IsRecurring))))
                .ToList();
        }
    }

    /// <summary>
    /// Replaces the stored recurrence rules of one calendar with the item's current ones. Any exception is swallowed and
    /// reported only as false, so the cause is lost.
    /// </summary>
    internal bool TrySave(SpecialDayCalendar item)
    {
        bool bSuc = false;
        using (IDbCommand cmdFind = conn.CreateCommand())
        {
            try
            {
                // item.Index has to be the index of one of the panel's special days.
                int nOrd = LoadNamedDays(cmdFind).Single(d => d.IdIndex == item.Index).IdSpecialDay;
                List<RecurrenceRule> updRecs = item
                    .DaysRecurrent
                    .Select(d => new RecurrenceRule(new Date2016(d.Key), d.Value))
                    .ToList();
                // Reads the old rules before syncing so SyncCalendarDays can work out which days changed.
                List<RecurrenceRule> oldRecsInDb = CalendarDataAccess.LoadCalendarDays(cmdFind, nOrd);
                CalendarDataAccess.SyncCalendarDays(cmdFind, objTypeIdx, nOrd, oldRecsInDb, updRecs);
                bSuc = true;
            }
            catch (Exception)
            {
            }
        }
        return bSuc;
    }

    private List<ScheSpecialDay> LoadNamedDays(IDbCommand cmdFind)
    {
        cmdFind.Parameters.Clear();
        cmdFind.CommandText = Strings.GetSpecialDays;
        cmdFind.AddParameter("@IdPanel", DbType.Int32).Value = objTypeIdx;
        return DBMgr.GetList<ScheSpecialDay>(oFailureLog, cmdFind);
    }
}
