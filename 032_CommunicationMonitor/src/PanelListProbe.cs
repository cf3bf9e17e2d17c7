/*
 * Decides when the occupied-panel list must be fetched again: when the maximum period in
 * milliseconds has passed since the last fetch, or when the SYS_DEVICE_WRITER table checksum has
 * changed. GetPanelList restarts the period.
 */
using System;
using System.Collections.Generic;
using RalroLin.Api;

namespace CommunicationMonitor
{
    internal class PanelListProbe
    {
        private readonly IApplicationSession appSession;
        private readonly int maximumUpdatePeriod;
        private int lastUpdateTime;
        private long lastChecksum;

        internal PanelListProbe(IApplicationSession appSession, int maximumUpdatePeriod)
        {
            this.appSession = appSession;
            this.maximumUpdatePeriod = maximumUpdatePeriod;
            // Backdating the last fetch by one full period makes the first RefreshRequired call
            // return true.
            this.lastUpdateTime = Environment.TickCount - this.maximumUpdatePeriod;
            this.lastChecksum = -1;
        }

        internal bool RefreshRequired()
        {
            if (Environment.TickCount - this.lastUpdateTime >= this.maximumUpdatePeriod)
                return true;

            // When the time check fires, the checksum is not read, so a change is still reported
            // on a later call.
            int checksum = this.appSession.GetTableChecksum("SYS_DEVICE_WRITER");
            if (this.lastChecksum != checksum)
            {
                this.lastChecksum = checksum;
                return true;
            }
            return false;
        }

        internal IDictionary<int, IOwnerPanel> GetPanelList()
        {
            this.lastUpdateTime = Environment.TickCount;
            return this.appSession.GetOccupiedPanelsList();
        }
    }
}
