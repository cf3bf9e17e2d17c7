using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Components.Api.Models;
using UdPluginApi.Utilities;
using ZENBEZA.ConfigurationControl.ExternalCalendar;
using ZENBEZA.ConfigurationControl.Helpers.Schedule;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

/// <summary>
/// The special-day calendars of one panel for CalendarEventGateway; joined from EvteTix's
/// SpecialDayCalendarRepository (012). Each calendar is a special day of SCHE_SPECIALDAYS (by its
/// index on the panel) with its days in SCHE_CALENDAR (ActiveDaysWithIndex, ScheCalendar).
/// </summary>
internal sealed class SpecialDayStore
{
    private readonly IUdFailureLog failureLog;
    private readonly int panelId;
    private readonly IDbConnection connection;

    public SpecialDayStore(IUdFailureLog failureLog, int panelId, IDbConnection connection)
    {
        this.failureLog = failureLog;
        this.panelId = panelId;
        this.connection = connection;
    }

    /// <summary>
    /// The (day, recurring) pairs of the panel's special days, one calendar per index.
    /// </summary>
    public List<SpecialDayCalendar> GetSpecialDayCalendar()
    {
        using (IDbCommand command = connection.CreateCommand())
        {
            command.CommandText = @"
SELECT sd.ID_INDEX, c.ACTIVEDAY, c.RECURRING
FROM SCHE_CALENDAR c
INNER JOIN SCHE_SPECIALDAYS sd ON sd.ID_SPECIALDAY = c.ID_SPECIALDAY
WHERE sd.ID_PANEL = @IdPanel";
            command.AddParameter("@IdPanel", DbType.Int32).Value = panelId;
            return DBMgr
                .GetList<ActiveDaysWithIndex>(failureLog, command)
                .GroupBy(d => d.IdIndex, d => new KeyValuePair<int, bool>(d.ActiveDay, d.Recurring))
                .Select(d => new SpecialDayCalendar(d.Key, d))
                .ToList();
        }
    }

    /// <summary>
    /// Replaces the stored days of the calendar's special day with the item's; false when the
    /// special day isn't on the panel or the database refuses (as EvteTix's TrySave).
    /// </summary>
    public bool ModifySpecialDayCalendar(SpecialDayCalendar item)
    {
        using (IDbCommand command = connection.CreateCommand())
        {
            try
            {
                command.CommandText = "SELECT ID_SPECIALDAY FROM SCHE_SPECIALDAYS WHERE ID_PANEL = @IdPanel AND ID_INDEX = @IdIndex";
                command.AddParameter("@IdPanel", DbType.Int32).Value = panelId;
                command.AddParameter("@IdIndex", DbType.Int32).Value = item.Index;
                object specialDayId = command.ExecuteScalar();
                if (specialDayId == null || specialDayId == DBNull.Value)
                {
                    return false;
                }

                command.Parameters.Clear();
                command.CommandText = "DELETE FROM SCHE_CALENDAR WHERE ID_SPECIALDAY = @IdSpecialDay";
                command.AddParameter("@IdSpecialDay", DbType.Int32).Value = Convert.ToInt32(specialDayId);
                command.ExecuteNonQuery();

                DBMgr.InsertList(command, item.DaysRecurrent.Select(d => new ScheCalendar { IdSpecialDay = Convert.ToInt32(specialDayId), ActiveDay = d.Key, Recurring = d.Value }).ToList());
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
