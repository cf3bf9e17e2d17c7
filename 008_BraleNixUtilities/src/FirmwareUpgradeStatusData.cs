/*
 * Carries one firmware upgrade status snapshot as independent settable properties, with no checks
 * or derived values linking Progress, RemainingTime or OverallStatus.
 */
using System;
using System.Collections.Generic;

namespace BraleNix.Utilities
{
  public class FirmwareUpgradeStatusData
  {
    private int _deviceType;
    private bool _automatic;
    private int _deviceIndex;
    private int _remainingTime;
    private DateTime _timestamp;
    private int _progress;
    private int _overallStatus;
    /// <summary>
    /// Stays null after construction until DevicesStatus is set; the setter stores the caller's
    /// dictionary reference, so later changes made through either side are shared.
    /// </summary>
    private Dictionary<int, int> _devicesStatus;

    public FirmwareUpgradeStatusData()
    {
    }

    public int DeviceType
    {
      get
      {
        return this._deviceType;
      }
      set
      {
        this._deviceType = value;
      }
    }

    public bool Automatic
    {
      get
      {
        return this._automatic;
      }
      set
      {
        this._automatic = value;
      }
    }

    public int DeviceIndex
    {
      get
      {
        return this._deviceIndex;
      }
      set
      {
        this._deviceIndex = value;
      }
    }

    public int RemainingTime
    {
      get
      {
        return this._remainingTime;
      }
      set
      {
        this._remainingTime = value;
      }
    }

    /// <summary>
    /// Holds DateTime.MinValue until set.
    /// </summary>
    public DateTime Timestamp
    {
      get
      {
        return this._timestamp;
      }
      set
      {
        this._timestamp = value;
      }
    }

    public int Progress
    {
      get
      {
        return this._progress;
      }
      set
      {
        this._progress = value;
      }
    }

    public int OverallStatus
    {
      get
      {
        return this._overallStatus;
      }
      set
      {
        this._overallStatus = value;
      }
    }

    public Dictionary<int, int> DevicesStatus
    {
      get
      {
        return this._devicesStatus;
      }
      set
      {
        this._devicesStatus = value;
      }
    }
  }
}
