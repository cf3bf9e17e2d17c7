/*
 * Contract for a disposable panel control that lists areas and zones, starts and cancels user or
 * engineer walk tests, and reports status, source zone, failure and live-log state.
 */
using System;
using System.Collections.Generic;

namespace Classic.Utilities
{
    public interface IControlWalkTest : IPanelControl, IDisposable
    {
        IList<object> GetAreas(int starting, int ending);

        Dictionary<object, IList<int>> GetZones(int areaIndex, SetOperation walkTestType,  int starting,
            int ending, int maxAreaCount);

        void StartUserWalkTest(object[] areasToTest);
        void CancelUserWalkTest();
        void StartEngWalkTest(object[] areasToTest);
        void CancelEngWalkTest();
        object[] GetAreasArmedStatuses();
        int GetWalkTestStatus();
        int GetEventSourceZone();
        bool GetWalkTestFailed();
        void ResetWalkTestFailed();
        bool GetEnabledLiveLog();
    }
}
