// Joined from EvteTix 012 (DoorRepository.cs) into the BraleNix family as DoorDataSource, the name ScheduleInfoBuilder
// gives it: the panel's doors and door groups for a schedule's door-group actions.
using System.Collections.Generic;
using System.Data;
using BraleNix.ConfigurationControl.DoorGroupsSchedules.Entities;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

/// <summary>
/// Loads doors and door groups for one panel and caches each list for the lifetime of the instance,
/// so later database changes are not picked up.
/// </summary>
internal sealed class DoorDataSource
{
    private readonly IUdFailureLog mErrorLog;
    private IDbCommand mDbCommand;
    private int mPanelId;
    private List<Door> mDoors;
    private List<DoorGroup> mDoorGroups;

    public DoorDataSource(IUdFailureLog errorLog, IDbCommand dbCommand, int panelId)
    {
        mErrorLog = errorLog;
        mDbCommand = dbCommand;
        mPanelId = panelId;
    }

    public List<Door> GetDoors()
    {
        if (mDoors == null)
        {
            mDoors = LoadDoors(mPanelId);
        }
        return mDoors;
    }

    public List<DoorGroup> GetDoorGroups()
    {
        if (mDoorGroups == null)
        {
            mDoorGroups = LoadDoorGroups(mPanelId);
        }
        return mDoorGroups;
    }

    private List<Door> LoadDoors(int panelId)
    {
        // The shared command is cleared first so parameters from an earlier query do not carry
        // over.
        mDbCommand.Parameters.Clear();
        mDbCommand.CommandText = "DOORS_QUERY";
        mDbCommand.AddParameter("@panelId", DbType.Int32).Value = panelId;
        return DBMgr.GetList<Door>(mErrorLog, mDbCommand);
    }

    private List<DoorGroup> LoadDoorGroups(int panelId)
    {
        mDbCommand.Parameters.Clear();
        mDbCommand.CommandText = "DOOR_GROUPS_QUERY";
        mDbCommand.AddParameter("@panelId", DbType.Int32).Value = panelId;
        return DBMgr.GetList<DoorGroup>(mErrorLog, mDbCommand);
    }
}
