using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Classic.Utilities;
using Classic.Utilities.Common;
using UdPluginApi.Events;

/// <summary>
/// Drives walk tests on the panel and reports progress to the configurator as object arrays whose
/// first element is a numeric message code.
/// </summary>
sealed class WalkTestController : ControlViewPanelBase<IControlWalkTest, SetOperation>
{
    private static readonly TimeSpan WALK_TEST_TIMER_DELAY = TimeSpan.FromMilliseconds(100);

    private Timer _walkTestTimer;
    private readonly HashSet<int> _zonesWalkTested = new HashSet<int>();
    private readonly HashSet<int> _zonesInFault = new HashSet<int>();
    private int _totalZonesWalkTested;
    private bool _walkTestedFailed;

    internal WalkTestController(IPanelConnection panel, int editDeviceIdentifier, SetOperation operation, int[] commandParameters, EventHandler<EventUdDeviceControlViewChangedParameters> changedHandler, EventHandler<EventUdDeviceLog> logHandler) :
        base(panel, editDeviceIdentifier, operation, commandParameters, logHandler, changedHandler)
    {
        EditDeviceType = ATSDevices.None;
        _totalZonesWalkTested = 0;
    }

    /// <summary>
    /// Parameters are cast without checks. UserStart and EngineerStart expect two object arrays
    /// (areas, area names), and GetZones expects an int area id and a SetOperation. Unknown actions
    /// are ignored.
    /// </summary>
    protected internal override void PerformOperation(WalkTestAction operation, params object[] parameters)
    {

        switch (operation)
        {
            case WalkTestAction.SetLiveLog:
                SetLiveLogInfo();
                break;
            case WalkTestAction.Stop:
                Stop();
                break;
            case WalkTestAction.UserStart:
                UserStart((object[])parameters[0], (object[])parameters[1]);
                break;
            case WalkTestAction.UserStop:
                UserStop();
                break;
            case WalkTestAction.EngineerStart:
                EngineerStart((object[])parameters[0], (object[])parameters[1]);
                break;
            case WalkTestAction.EngineerStop:
                EngineerStop();
                break;
            case WalkTestAction.GetStatusInformation:
                GetStatusInfo();
                break;
            case WalkTestAction.GetAreas:
                GetAreaInfo();
                break;
            case WalkTestAction.GetZones:
                GetZoneInfo((int)parameters[0], (SetOperation)parameters[1]);
                break;
            default: break;
        }
    }

    private void SetLiveLogInfo()
    {
        object[] returnObject = new object[2];
        returnObject[0] = 11;
        returnObject[1] = _panelConnection.GetEnabledLiveLog();
        ReturnToConfiguator(returnObject);
    }

    private void EngineerStop()
    {
        _panelConnection.CancelEngWalkTest();
        ResetFailedWalkTest();
    }

    private void UserStop()
    {
        _panelConnection.CancelUserWalkTest();
        ResetFailedWalkTest();
    }

    /// <summary>
    /// Cancelling only resets the panel's failed flag and drops the poll timer if the last poll
    /// ended the test as failed or completed. Otherwise the timer keeps its current state.
    /// </summary>
    private void ResetFailedWalkTest()
    {
        if (_walkTestedFailed)
        {
            _panelConnection.ResetWalkTestFailed();
            if (_walkTestTimer != null)
            {
                _walkTestTimer.Dispose();
                _walkTestTimer = null;
            }
        }
    }

    /// <summary>
    /// The old timer is disposed before the counters are cleared, so a pending poll cannot report
    /// against the fresh state. The timer fires once, and each poll re-arms it.
    /// </summary>
    private void UserStart(object[] areas, object[] areaNames)
    {
        _panelConnection.StartUserWalkTest(areas);
        if (_walkTestTimer != null)
        {
            _walkTestTimer.Dispose();
            _walkTestTimer = null;
        }

        _totalZonesWalkTested = 0;
        _zonesWalkTested.Clear();
        _zonesInFault.Clear();
        _panelConnection.ResetWalkTestFailed();
        _walkTestedFailed = false;

        // areaNames is handed to every poll, and its length is the total used for the percentage.
        _walkTestTimer = new Timer(StatusWalkTesting, areaNames, WALK_TEST_TIMER_DELAY.Milliseconds, Timeout.Infinite);
    }

    /// <summary>
    /// Same sequence as UserStart, but using the engineer walk test commands.
    /// </summary>
    private void EngineerStart(object[] areas, object[] areaNames)
    {
        _panelConnection.StartEngWalkTest(areas);
        if (_walkTestTimer != null)
        {
            _walkTestTimer.Dispose();
            _walkTestTimer = null;
        }

        _totalZonesWalkTested = 0;
        _zonesWalkTested.Clear();
        _zonesInFault.Clear();
        _panelConnection.ResetWalkTestFailed();
        _walkTestedFailed = false;

        _walkTestTimer = new Timer(StatusWalkTesting, areaNames, WALK_TEST_TIMER_DELAY.Milliseconds, Timeout.Infinite);
    }

    private void GetStatusInfo()
    {
        object[] returnObject = new object[3];
        returnObject[0] = 3;
        returnObject[1] = _panelConnection.GetAreasArmedStatuses();
        returnObject[2] = _panelConnection.GetEnabledLiveLog();

        ReturnToConfiguator(returnObject);
    }

    /// <summary>
    /// Areas are fetched in pages up to id 16. The next page starts one past the last id returned.
    /// An empty first or later page ends the scan.
    /// </summary>
    private void GetAreaInfo()
    {
        // Iterate areas.
        List<object> areaIds = new List<object>();
        IList<object> areas = _panelConnection.GetAreas(1, 16);
        if (areas.Count > 0)
        {
            areaIds.AddRange(areas);
            // The second request starts one past the last id returned. For example, a first page
            // ending at area 4 means the next request starts at 5.
            int start = (int)areas[areas.Count - 1] + 1;
            while (start <= 16)
            {
                areas = _panelConnection.GetAreas(start, 16);
                if (areas.Count == 0)
                {
                    break;
                }

                areaIds.AddRange(areas);
                // Assumes area ids arrive in ascending order and boxed as int.
                start = (int)areas[areas.Count - 1] + 1;
            }
        }

        object[] returnObject = new object[2];
        returnObject[0] = 0;
        returnObject[1] = areaIds.ToArray();
        ReturnToConfiguator(returnObject);
    }

    /// <summary>
    /// Zones are fetched in chunks up to id 256. Only zones whose value list contains areaId are
    /// kept.
    /// </summary>
    private void GetZoneInfo(int areaId, SetOperation operation)
    {
        List<object> zoneIds = new List<object>();
        Dictionary<object, IList<int>> zoneReasons = _panelConnection.GetZones(areaId, operation, 1, 256, 16);
        if (zoneReasons.Count > 0)
        {
            zoneIds.AddRange(zoneReasons.Where(kv => kv.Value.Any(id => id == areaId)).Select(kv => kv.Key));
            // For example, a first chunk ending at key 16 means the next request starts at 17.
            // Every chunk continues from the last key + 1.
            int chunkStart = (int)zoneReasons.Keys.Last() + 1;
            while (chunkStart <= 256)
            {
                zoneReasons = _panelConnection.GetZones(areaId, operation, chunkStart, 256, 16);
                if (zoneReasons.Count == 0)
                {
                    break;
                }

                zoneIds.AddRange(zoneReasons.Where(kv => kv.Value.Any(id => id == areaId)).Select(kv => kv.Key));
                chunkStart = (int)zoneReasons.Keys.Last() + 1;
            }
        }

        object[] returnObject = new object[2];
        returnObject[0] = 1;
        returnObject[1] = zoneIds.ToArray();
        ReturnToConfiguator(returnObject);
    }

    /// <summary>
    /// Runs on a thread-pool thread, once per timer tick. It returns without re-arming when the
    /// test finishes or fails, so polling stops there.
    /// </summary>
    private void StatusWalkTesting(object sender)
    {
        object[] areaNames = (object[])sender;

        int walkTestStatus = _panelConnection.GetWalkTestStatus();
        int chdidEventSourceZone = _panelConnection.GetEventSourceZone();

        int totalZonesToWalkTest = areaNames.Length;
        int percentCompleted = 0;

        switch (walkTestStatus)
        {
            // Panel states 2 and 7 only send message 12.
            case 2:
            case 7:
                ReturnToConfiguator(new object[] { 12 });
                break;
            // States 1 and 6 count a newly reported source zone once. Repeated reports of the same
            // zone are ignored by the set.
            case 1:
            case 6:
                if (!_zonesWalkTested.Contains(chdidEventSourceZone))
                {
                    ReturnToConfiguator(new object[] { 4 });
                    _totalZonesWalkTested += 1;
                    // Integer division. For example, 3 of 8 zones gives 37.
                    percentCompleted = (_totalZonesWalkTested * 100) / totalZonesToWalkTest;
                    ReturnToConfiguator(new object[] { 2, percentCompleted });
                    _zonesWalkTested.Add(chdidEventSourceZone);
                }

                break;
        }

        // Each tested zone is reported with code 9 only once, because it is added to _zonesInFault
        // once sent.
        foreach (var item in _zonesWalkTested)
        {
            if (!_zonesInFault.Contains(item))
            {
                ReturnToConfiguator(new object[] { 9, item });
                _zonesInFault.Add(item);
            }
        }

        // In states 4 and 9, the test ends once every expected zone has been seen.
        if (walkTestStatus == 4 || walkTestStatus == 9)
        {
            if (_zonesWalkTested.Count == areaNames.Length)
            {
                ReturnToConfiguator(new object[] { 7 });
                ReturnToConfiguator(new object[] { 5 });
                _walkTestedFailed = true;
                return;
            }
        }

        // On panel failure, every zone not yet seen is counted and reported with code 10. This can
        // push the percentage to 100.
        if (_panelConnection.GetWalkTestFailed())
        {
            // The elements of areaNames are unboxed as int here, so they must be boxed ints.
            foreach (int item in areaNames)
            {
                if (!_zonesWalkTested.Contains(item))
                {
                    _totalZonesWalkTested += 1;
                    percentCompleted = (_totalZonesWalkTested * 100) / totalZonesToWalkTest;
                    ReturnToConfiguator(new object[] { 2, percentCompleted });
                    ReturnToConfiguator(new object[] { 10, item });
                    _zonesInFault.Add(item);
                }
            }

            ReturnToConfiguator(new object[] { 7 });
            ReturnToConfiguator(new object[] { 6 });
            _walkTestedFailed = true;
            return;
        }

        // One-shot re-arm. A Stop that nulls the timer between ticks prevents further polls.
        if (_walkTestTimer != null)
        {
            _walkTestTimer.Change(WALK_TEST_TIMER_DELAY.Milliseconds, System.Threading.Timeout.Infinite);
        }
    }

    /// <summary>
    /// Ends polling, clears the base state, and tells the configurator with code 8.
    /// </summary>
    private void Stop()
    {
        if (_walkTestTimer != null)
        {
            _walkTestTimer.Dispose();
            _walkTestTimer = null;
        }

        ResetState();
        ReturnToConfiguator(new object[] { 8 });
    }
}
