/*
 * Carries the state of one firmware upgrade as plain get/set properties: device kind and index,
 * whether it is automatic, remaining time, progress, overall status, a timestamp and a per-device
 * status map. No setter checks or converts its value.
 */
using System;
using System.Collections.Generic;

namespace ZENBEZA.Utilities
{
    public class FirmwareUpgradeStatusData
    {
        private int deviceType;
        private bool automatic;
        private int deviceIndex;
        private int remainingTime;
        private DateTime timestamp;
        private int progress;
        private int overallStatus;
        /// <summary>
        /// Stays null until a caller sets DevicesStatus, because the constructor creates no map.
        /// </summary>
        private Dictionary<int, int> devicesStatus;

        /// <summary>
        /// Leaves every field at its default: zero for the numbers, false, DateTime.MinValue and a
        /// null map.
        /// </summary>
        public FirmwareUpgradeStatusData()
        {
        }

        public int DeviceType
        {
            get
            {
                return deviceType;
            }

            set
            {
                deviceType = value;
            }
        }

        public bool Automatic
        {
            get
            {
                return automatic;
            }

            set
            {
                automatic = value;
            }
        }

        public int DeviceIndex
        {
            get
            {
                return deviceIndex;
            }

            set
            {
                deviceIndex = value;
            }
        }

        public int RemainingTime
        {
            get
            {
                return remainingTime;
            }

            set
            {
                remainingTime = value;
            }
        }

        public DateTime Timestamp
        {
            get
            {
                return timestamp;
            }

            set
            {
                timestamp = value;
            }
        }

        public int Progress
        {
            get
            {
                return progress;
            }

            set
            {
                progress = value;
            }
        }

        public int OverallStatus
        {
            get
            {
                return overallStatus;
            }

            set
            {
                overallStatus = value;
            }
        }

        public Dictionary<int, int> DevicesStatus
        {
            get
            {
                return devicesStatus;
            }

            set
            {
                devicesStatus = value;
            }
        }
    }
}
