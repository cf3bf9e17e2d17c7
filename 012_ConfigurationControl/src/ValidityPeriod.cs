/*
 * Loads and compares validity periods and special-day calendars held in the active_days, day_spans
 * and subscribers tables for an object type index. ValidityPeriod is a value with private setters
 * that DBMgr.GetSingle returns from the two load queries, and Overlaps intersects the date spans
 * of two periods. SpecialDayCalendarRepository reads active_days rows into calendars grouped by
 * index and writes the recurrence rules of one calendar back through SpecialDayRepository. The two
 * DeviceListEditor subclasses only override GetDeviceQuery with fixed text.
 */
using Components.Api.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using ZalvaRel.Configuration;
using System.Linq;
using ZalvaRel.Extensions;
using UdPluginApi.Utilities;

internal sealed class DefaultNameProvider : DeviceListEditor
{
    /// <summary>
    /// Returns the table name active_days as the query text.
    /// </summary>
    protected override string GetDeviceQuery() { return "active_days"; }
}

internal sealed class ValidityPeriod
{
    private int id;
    private int ordinal;
    private string subscriberDescription;
    private DateTime firstDayBegin;
    private DateTime lastDayEnd;

    /// <summary>
    /// Stores id, ordinal, name and span through the private setters; GetRevision returns the
    /// ordinal.
    /// </summary>
    internal ValidityPeriod(int id, int ord, string sd, DateTime fdb, DateTime ldd) {
        this.SetId(id);
        this.SetRevision(ord);
        this.SetName(sd);
        this.SetStartDate(fdb);
        this.SetEndDate(ldd);
    }

    /// <summary>
    /// A row of the entry lists (EntryListDisplay): id, ordinal, three reference numbers the period
    /// does not keep, and the span.
    /// </summary>
    internal ValidityPeriod(long id, int ord, long owner, long ref1, long ref2, long ref3, DateTime fdb, DateTime ldd)
        : this((int)id, ord, null, fdb, ldd) {
    }

    /// <summary>
    /// Leaves id at 0 and name null, and spans DateTime.MinValue to MaxValue. Empty is this value,
    /// which ToString shows as an empty string and which Overlaps never matches.
    /// </summary>
    public ValidityPeriod() {
        this.SetStartDate(DateTime.MinValue);
        this.SetEndDate(DateTime.MaxValue);
    }

    internal static readonly ValidityPeriod Empty = new ValidityPeriod();

    public int GetId()
    {
        return this.id;
    }

    private void SetId(int value)
    {
        this.id = value;
    }

    public int GetRevision()
    {
        return this.ordinal;
    }

    private void SetRevision(int value)
    {
        this.ordinal = value;
    }

    public string GetName()
    {
        return this.subscriberDescription;
    }

    private void SetName(string value)
    {
        this.subscriberDescription = value;
    }

    public DateTime GetStartDate()
    {
        return this.firstDayBegin;
    }

    private void SetStartDate(DateTime value)
    {
        this.firstDayBegin = value;
    }

    public DateTime GetEndDate()
    {
        return this.lastDayEnd;
    }

    private void SetEndDate(DateTime value)
    {
        this.lastDayEnd = value;
    }

    /// <summary>
    /// The inner query numbers the active_days rows of the type 1, 2, 3 and on by subscr_idx. A row
    /// is kept only when its day_spans ordinal equals that number, so the second row by subscr_idx
    /// must have ordinal 2. The name joins first and last name with a space, and the LEFT JOIN
    /// keeps periods that have no subscriber row.
    /// </summary>
    public static ValidityPeriod LoadById(
            IUdFailureLog oFailureLog,
            IDbCommand cmd,
            int objTypeIdx)
    {
        cmd.Parameters.Clear();
        cmd.CommandText = string.Format(@"
SELECT
    ds.id,
    ds.ordinal,
    s.first_name || ' ' || s.last_name as subs_descr,
    ad.first_day as first_db,
    ad.last_day as last_db
FROM (
    SELECT
        row_number() over (
            order by subscr_idx
        ) as num,
        active_days.*
    FROM active_days
    WHERE
        obj_type_idx = :object_type_index
) ad
INNER JOIN day_spans ds
    ON ds.id = ad.id
LEFT JOIN subscribers s
    ON s.subscriber_index = ds.subscr_idx
WHERE
    ds.ordinal = ad.num
ORDER BY
    ds.ordinal;");
        cmd.AddParameter(@"object_type_index", DbType.Int32).Value = objTypeIdx;

        return DBMgr.GetSingle<ValidityPeriod>(oFailureLog, cmd);
    }

    /// <summary>
    /// Uses the same numbering and joins as LoadById, but the filter asks only for ordinal = num
    /// and does not compare it with the row number.
    /// </summary>
    public static ValidityPeriod LoadByIdAndRevision(
            IUdFailureLog oFailureLog,
            IDbCommand cmd,
            int objTypeIdx,
            int num)
    {
        cmd.Parameters.Clear();
        cmd.CommandText = string.Format(@"
SELECT
    ds.id,
    ds.ordinal,
    s.first_name || ' ' || s.last_name as subs_descr,
    ad.first_day as first_db,
    ad.last_day as last_db
FROM (
    SELECT
        row_number() over (
            order by subscr_idx
        ) as num,
        active_days.*
    FROM active_days
    WHERE
        obj_type_idx = :object_type_index
) ad
INNER JOIN day_spans ds
    ON ds.id = ad.id
LEFT JOIN subscribers s
    ON s.subscriber_index = ds.subscr_idx
WHERE ds.ordinal = :num;");
        cmd.AddParameter(@"object_type_index", DbType.Int32).Value = objTypeIdx;
        cmd.AddParameter(@"num", DbType.Int32).Value = num;

        return DBMgr.GetSingle<ValidityPeriod>(oFailureLog, cmd);
    }

    /// <summary>
    /// Both periods need an id above 0, so Empty or a null argument gives false. The spans
    /// intersect when the later start is not after the earlier end. Days 1–10 and 10–20 give d1 =
    /// d2 = day 10, which is true because both ends count; days 1–9 and 10–20 give false.
    /// </summary>
    internal bool Overlaps(ValidityPeriod dst)
    {
        if (dst != null &&
                this.GetId() > 0 &&
                dst.GetId() > 0)
        {
            DateTime d1 = this.GetStartDate() > dst.GetStartDate() ? this.GetStartDate() : dst.GetStartDate();
            DateTime d2 = this.GetEndDate() < dst.GetEndDate() ? this.GetEndDate() : dst.GetEndDate();
            return d1 <= d2;
        } else {
            return false;
        }
    }

    public override string ToString()
    {
        if (this.GetId() == 0 && this.GetName() == null) {
            return string.Empty;
        }
        // For example, id 5 with name A B gives "№5, A B", and an id with a null name gives "№5,
        // ".
        return string.Format(@"№{0}, {1}", this.GetId(), this.GetName());
    }
}

internal sealed class DefaultCaptionProvider : DeviceListEditor
{
    /// <summary>
    /// Takes its query text from StringLookup by a numeric key.
    /// </summary>
    protected override string GetDeviceQuery() { return StringLookup.Lookup(653555118); }
}

internal sealed class SpecialDayCalendarRepository
{
    private readonly IUdFailureLog oFailureLog;
    private readonly int objTypeIdx;
    private readonly IDbConnection conn;
    public SpecialDayCalendarRepository(
        IUdFailureLog oFailureLog,
        int objTypeInfo,
        IDbConnection connection)
    {
        this.oFailureLog = oFailureLog;
        this.objTypeIdx = objTypeInfo;
        this.conn = connection;
    }

    /// <summary>
    /// Returns an empty list when no active_days row has this object type index.
    /// </summary>
    public List<SpecialDayCalendar> LoadSpecialDays()
    {
        List<Components.Api.Models.SpecialDayCalendar> lstCalendarItems = new List<SpecialDayCalendar>();
        using (IDbCommand cmdFind = this.conn.CreateCommand())
        {
            cmdFind.CommandText = @"
SELECT
    ad.*,
    ROW_NUMBER() OVER (
        ORDER BY subscr_idx
    ) ad_row_num
FROM (active_days ad)
WHERE ad.obj_type_idx=:object_type_index";
            cmdFind.AddParameter(@"object_type_index", System.Data.DbType.Int32).Value = objTypeIdx;
            // Grouping by the row's index collects the (active day, recurring) pairs that share one
            // index into one calendar.
            lstCalendarItems = DBMgr
                .GetList<EvteTix.ConfigurationControl.ExternalCalendar.ActiveDaysWithIndex>(oFailureLog, cmdFind)
                .GroupBy(d => d.IdIndex, d => new KeyValuePair<int, bool>(d.ActiveDay, d.Recurring))
                .Select(d => new SpecialDayCalendar(d.Key, d))
                .ToList();
        }
        return lstCalendarItems;
    }

    /// <summary>
    /// Returns true only after GetSpecialDayId, GetSpecialDays and SyncSpecialDays all return. Any
    /// exception from them is caught and shows up only as false.
    /// </summary>
    internal bool TrySave(SpecialDayCalendar item)
    {
        int nOrd = -1;
        bool bSuc = false;
        using (IDbCommand cmdFind = conn.CreateCommand())
        {
            try
            {
                nOrd = SpecialDayRepository.GetSpecialDayId(oFailureLog, cmdFind, objTypeIdx, item.Index);
                // The wanted rules come from the recurrent days of the item and are reconciled
                // against the rules now stored under nOrd.
                List<RecurrenceRule> updRecs = item
                    .DaysRecurrent
                    .Select(d => new RecurrenceRule(d))
                    .ToList();
                List<RecurrenceRule> oldRecsInDb = SpecialDayRepository.GetSpecialDays(cmdFind, nOrd);
                SpecialDayRepository.SyncSpecialDays(cmdFind, objTypeIdx, nOrd, oldRecsInDb, updRecs);
                bSuc = true;
            }
            catch (Exception)
            {
            }
        }
        return bSuc;
    }
}
