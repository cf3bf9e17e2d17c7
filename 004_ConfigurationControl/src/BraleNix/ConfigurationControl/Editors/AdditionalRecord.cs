// Joined from EvteTix 012_ConfigurationControl/src/ValidityPeriod.cs (ValidityPeriod) under BraleNix's member names: the
// records PeriodSelectDialog offers and DevicePairEditor/DeviceDataEditor store (id, ordinal, name, first and last day);
// Load(log, command, id) after its LoadById, for FunctionDisplayEditor, on the PERIODS table DeviceQueryIterator reads.
using System;
using System.Data;
using UdPluginApi.Utilities;
using ZalvaRel.Extensions;

internal sealed class AdditionalRecord
{
    private int id;
    private int ordinal;
    private string subscriberDescription;
    private DateTime firstDayBegin;
    private DateTime lastDayEnd;

    internal AdditionalRecord(int id, int ord, string sd, DateTime fdb, DateTime ldd) {
        this.id = id;
        this.ordinal = ord;
        this.subscriberDescription = sd;
        this.firstDayBegin = fdb;
        this.lastDayEnd = ldd;
    }

    /// <summary>
    /// Defaults to the widest possible span, so a period with no stored dates covers every date.
    /// </summary>
    public AdditionalRecord() {
        this.firstDayBegin = DateTime.MinValue;
        this.lastDayEnd = DateTime.MaxValue;
    }

    /// <summary>
    /// Shared instance with id 0 and null name (the dialogs' "none" entry); ToString renders it as
    /// an empty string.
    /// </summary>
    internal static readonly AdditionalRecord None = new AdditionalRecord();

    /// <summary>
    /// The record's id.
    /// </summary>
    public int GetId()
    {
        return this.id;
    }

    /// <summary>
    /// The period record of an id, or null when there is none.
    /// </summary>
    internal static AdditionalRecord Load(IUdFailureLog failureLog, IDbCommand command, int id)
    {
        // The command may be reused by the caller, so parameters from an earlier query are dropped first.
        command.Parameters.Clear();
        command.CommandText = "SELECT ID, ORDINAL, NAME, FIRST_DAY, LAST_DAY FROM PERIODS WHERE ID = @id";
        command.AddParameter("@id", DbType.Int32).Value = id;
        try
        {
            using (IDataReader reader = command.ExecuteReader())
            {
                if (!reader.Read())
                    return null;
                return new AdditionalRecord(reader.GetInt32(0), reader.GetInt32(1), reader.IsDBNull(2) ? null : reader.GetString(2), reader.GetDateTime(3), reader.GetDateTime(4));
            }
        }
        catch (Exception ex)
        {
            if (failureLog.LogOn)
                failureLog.Write(string.Format("AdditionalRecord: reading period {0} failed: {1}", id, ex));
            throw;
        }
    }

    /// <summary>
    /// The card number the record is keyed by: its id.
    /// </summary>
    public int GetStdCardNumber()
    {
        return this.id;
    }

    /// <summary>
    /// The device index of the record: its id.
    /// </summary>
    public int GetStdCardLine()
    {
        return this.id;
    }

    /// <summary>
    /// The device id of the record: its ordinal.
    /// </summary>
    public int GetStdPointPropLine()
    {
        return this.ordinal;
    }

    public string GetStdCardName()
    {
        return this.subscriberDescription;
    }

    /// <summary>
    /// First day of the period.
    /// </summary>
    public DateTime GetFirstDay()
    {
        return this.firstDayBegin;
    }

    /// <summary>
    /// Last day of the period.
    /// </summary>
    public DateTime GetLastDay()
    {
        return this.lastDayEnd;
    }

    /// <summary>
    /// Closed-interval test (joined from 012's ValidityPeriod.Overlaps, for ScheduleSlotUpdater): periods sharing even
    /// one boundary instant overlap; a null period or an id of zero or below never overlaps.
    /// </summary>
    internal bool Overlaps(AdditionalRecord dst)
    {
        if (dst != null &&
                this.GetId() > 0 &&
                dst.GetId() > 0)
        {
            DateTime d1 = this.GetFirstDay() > dst.GetFirstDay() ? this.GetFirstDay() : dst.GetFirstDay();
            DateTime d2 = this.GetLastDay() < dst.GetLastDay() ? this.GetLastDay() : dst.GetLastDay();
            return d1 <= d2;
        } else {
            return false;
        }
    }

    /// <summary>
    /// Returns an empty string only when both the id is 0 and the name is null; an id of 0 with a
    /// name still prints "№0, name".
    /// </summary>
    public override string ToString()
    {
        if (this.GetId() == 0 && this.GetStdCardName() == null) {
            return string.Empty;
        }
        return string.Format(@"№{0}, {1}", this.GetId(), this.GetStdCardName());
    }
}
