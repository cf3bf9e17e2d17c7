using System;
using System.Data;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

/// <summary>
/// A stored schedule's period (id, index, name, start and end), joined from EvteTix's ValidityPeriod
/// (012 ValidityPeriod.cs). ZENBEZA keeps its schedules in {ModelName}_Schedules (ScheduleRepository2),
/// so the loaders read that table: its id is what DoorScheduleMatrix compares with a door-group row's
/// ScheduleId.
/// </summary>
internal sealed class AccessRecord
{
    [DbColumn("IdSchedule")]
    public int Id { get; set; }

    [DbColumn("IdIndex")]
    public int Index { get; set; }

    [DbColumn("Name")]
    public string Name { get; set; }

    [DbColumn("StartDate")]
    public DateTime StartDate { get; set; }

    [DbColumn("EndDate")]
    public DateTime EndDate { get; set; }

    /// <summary>
    /// The name DeviceSelectionForm2 shows for the record in a device's slot.
    /// </summary>
    public string DCType => Name;

    internal AccessRecord(int id, int index, string name, DateTime start, DateTime end)
    {
        Id = id;
        Index = index;
        Name = name;
        StartDate = start;
        EndDate = end;
    }

    /// <summary>
    /// Defaults to the widest span, as 012's ValidityPeriod.
    /// </summary>
    public AccessRecord()
    {
        StartDate = DateTime.MinValue;
        EndDate = DateTime.MaxValue;
    }

    /// <summary>
    /// The "no choice" entry of the period lists (id 0, no name).
    /// </summary>
    internal static readonly AccessRecord agc = new AccessRecord();

    /// <summary>
    /// The schedule's id.
    /// </summary>
    public int ToIndex()
    {
        return Id;
    }

    /// <summary>
    /// The schedule's index on its panel.
    /// </summary>
    public int GetSecurityLevelAdjustedBegin()
    {
        return Index;
    }

    public string GetName()
    {
        return Name;
    }

    public override string ToString()
    {
        return Name ?? string.Empty;
    }

    /// <summary>
    /// The schedule with the given id, or null.
    /// </summary>
    public static AccessRecord GetMatrix(IUdFailureLog log, IDbCommand cmd, int scheduleId)
    {
        cmd.Parameters.Clear();
        cmd.CommandText = $"SELECT IdSchedule, IdIndex, Name, StartDate, EndDate FROM {DBBConstants.ModelName}_Schedules WHERE IdSchedule = @IdSchedule";
        cmd.AddParameter("@IdSchedule", DbType.Int32).Value = scheduleId;
        return DBMgr.GetSingle<AccessRecord>(log, cmd);
    }

    /// <summary>
    /// The schedule with the given id, or null (FunctionTypeEditor's name for GetMatrix).
    /// </summary>
    public static AccessRecord GetInstance(IUdFailureLog log, IDbCommand cmd, int scheduleId)
    {
        return GetMatrix(log, cmd, scheduleId);
    }

    /// <summary>
    /// The schedule with the given id, or null (FunctionValidator's name for GetMatrix).
    /// </summary>
    public static AccessRecord Load(IUdFailureLog log, IDbCommand cmd, int scheduleId)
    {
        return GetMatrix(log, cmd, scheduleId);
    }

    // FunctionValidator's names for the id, the index and the span.
    public int GetId()
    {
        return Id;
    }

    public int GetTypeId()
    {
        return Index;
    }

    public DateTime GetStartTime()
    {
        return StartDate;
    }

    public DateTime GetEndTime()
    {
        return EndDate;
    }

    /// <summary>
    /// Whether the two stored schedules share a day, ends included; an unsaved one (id 0 or below) or none never
    /// overlaps. Joined from EvteTix's ValidityPeriod.Overlaps (012 ValidityPeriod.cs).
    /// </summary>
    internal bool Overlaps(AccessRecord dst)
    {
        if (dst != null &&
                this.GetId() > 0 &&
                dst.GetId() > 0)
        {
            DateTime d1 = this.GetStartTime() > dst.GetStartTime() ? this.GetStartTime() : dst.GetStartTime();
            DateTime d2 = this.GetEndTime() < dst.GetEndTime() ? this.GetEndTime() : dst.GetEndTime();
            return d1 <= d2;
        } else {
            return false;
        }
    }

    /// <summary>
    /// The panel's schedule with the given index, or null.
    /// </summary>
    public static AccessRecord GetDoorGroupId(IUdFailureLog log, IDbCommand cmd, int panelId, int scheduleIndex)
    {
        cmd.Parameters.Clear();
        cmd.CommandText = $"SELECT IdSchedule, IdIndex, Name, StartDate, EndDate FROM {DBBConstants.ModelName}_Schedules WHERE IdPanel = @IdPanel AND IdIndex = @IdIndex";
        cmd.AddParameter("@IdPanel", DbType.Int32).Value = panelId;
        cmd.AddParameter("@IdIndex", DbType.Int32).Value = scheduleIndex;
        return DBMgr.GetSingle<AccessRecord>(log, cmd);
    }
}
