/*
 * Carries the state of a firmware upgrade as a plain data object: each property reads and writes
 * its own private field, with no validation, derived values or change notification.
 */
using System;
using System.Collections.Generic;

namespace EvteTix.Utilities
{
    /// <summary>
    /// Class used to carry firmware upgrade information 
    /// </summary>
    public class FirmwareUpgradeStatusData
    {
        private int m_deviceType;
        private bool m_automatic;
        private int m_deviceIndex;
        private int m_remainingTime;          
        private DateTime m_timestamp;      
        private int m_progress;          
        private int m_overallStatus;      
        /// <summary>
        /// Stays null until assigned, because the constructor creates no dictionary; readers must
        /// check for null before use.
        /// </summary>
        private Dictionary<int, int> m_devicesStatus;

        /// <summary>
        /// Leaves every field at its default: zero, false, DateTime.MinValue and null.
        /// </summary>
        public FirmwareUpgradeStatusData()
        {
        }

        public int DeviceType
        {
            get { return m_deviceType; }
            set { m_deviceType = value; } 
        }

        public bool Automatic
        {
            get { return m_automatic; }
            set { m_automatic = value; } 
        }

        public int DeviceIndex
        {
            get { return m_deviceIndex; }
            set { m_deviceIndex = value; } 
        }

        public int RemainingTime
        {
            get { return m_remainingTime; }
            set { m_remainingTime = value; } 
        }

        public DateTime Timestamp
        {
            get { return m_timestamp; }
            set { m_timestamp = value; } 
        }

        public int Progress
        {
            get { return m_progress; }
            set { m_progress = value; } 
        }

        public int OverallStatus
        {
            get { return m_overallStatus; }
            set { m_overallStatus = value; } 
        }

        public Dictionary<int, int>  DevicesStatus
        {
            get { return m_devicesStatus; }
            set { m_devicesStatus = value; } 
        }
    }
}
