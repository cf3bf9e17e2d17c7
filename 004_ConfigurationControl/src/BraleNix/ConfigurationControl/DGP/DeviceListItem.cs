// Joined from EvteTix 012 (DeviceListItem.cs): the device lists of DGPSensor_PID's field layouts.
using ZalvaRel.Configuration;

/// <summary>
/// Class to add device index in the Device list combobox
/// </summary>
internal sealed class DeviceListItem
{
    /// <summary>
    /// Global device number used as the item's value; only the caption is shown.
    /// </summary>
    private readonly int mDeviceIndex;        // device index
    private readonly string mCaption;          // Display item

    /// <summary>
    /// Initialize with line number and message to be displayed
    /// </summary>
    /// <param name="inDeviceIndex"></param>
    /// <param name="inMsg"></param>
    internal DeviceListItem(int inDeviceIndex, string inMsg)
    {
        mDeviceIndex = inDeviceIndex;
        mCaption = inMsg;
    }

    /// <summary>
    /// Device index value from the database, the Global Device No.
    /// </summary>
    public int DeviceIndex { get { return mDeviceIndex; } }

    /// <summary>Sensor group type; the field layouts hide types 4 and 5 by mode.</summary>
    public int mCurGroupType { get; set; }
    /// <summary>The group id and text the field layouts bind to: this item's index and caption.</summary>
    public int mCurSensorGroupID { get { return mDeviceIndex; } }
    public string mCurGroupDescr { get { return mCaption; } }

    /// <summary>
    /// Overriden to represnt caption in the ComboBox
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
        // The combo box shows each item through ToString, so this gives the caption text.
        return Caption;
    }

    /// <summary>
    /// Caption visible in the Device list and leak sensor drop down lists
    /// </summary>
    public string Caption
    {
        get { return mCaption; }
    }
}
