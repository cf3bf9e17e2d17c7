/*
 * Drives the add-device dialog: the constructor creates the view, takes its model and registers
 * itself with it; LoadDeviceFields fills that model, and NotifyAdd reads it back. NotifyAdd then
 * hands the results to the callback given at construction.
 */
using System;
using System.Collections.Generic;
using BraleNix.Utilities;

internal sealed class AddDeviceDialogController
{
    DeviceAddViewModel myAddDeviceModel;
    Action<int, ATSDevices, string, int, string> addCallback;
    internal BraleNix.ConfigurationControl.Reports.AddDevice addDeviceView;
    /// <summary>
    /// Ctor. Initializes data context.
    /// </summary>
    public AddDeviceDialogController(Action<int, ATSDevices, string, int, string> callback)
    {
       addDeviceView = new BraleNix.ConfigurationControl.Reports.AddDevice();
      addCallback = callback;
      // The view's data context must be a DeviceAddViewModel; with any other type the as-cast
      // yields null and AddHost throws.
      myAddDeviceModel = addDeviceView.DataContext as DeviceAddViewModel;
      myAddDeviceModel.AddHost(this);
    }

    internal void LoadDeviceFields(List<string> possibleDevIndexes
                       , string initialDevName
                       , string headerText
                       , List<string> possibleZoneTypes
                       , BraleNix.Utilities.ATSDevices devType
                       , string devSpecType
                       ,bool settingZoneType)
    {
        myAddDeviceModel.PossibleDeviceIndexes = possibleDevIndexes;
        myAddDeviceModel.SelectedIndex = 0;
        myAddDeviceModel.DeviceName = initialDevName;
        myAddDeviceModel.HeaderText = headerText;
        myAddDeviceModel.PossibleZoneTypes = possibleZoneTypes;
        myAddDeviceModel.DeviceTypeToAdd = devType;
        myAddDeviceModel.DeviceSpecificTypeToAdd = devSpecType;
        myAddDeviceModel.SettingZoneType = settingZoneType;
    }

    internal void NotifyAdd()
    {
        // The index is the number inside the first parentheses, e.g. "Zone (12)" splits to "12)",
        // loses the bracket and parses to 12; the zero-based zone type index becomes one-based, so
        // 0 is passed as 1.
        addCallback(Int32.Parse(myAddDeviceModel.SelectedItem.Split('(')[1].Replace(")", string.Empty).Trim()),myAddDeviceModel.DeviceTypeToAdd,myAddDeviceModel.DeviceName,myAddDeviceModel.SelectedZoneTypeIndex+1,myAddDeviceModel.DeviceSpecificTypeToAdd);
    }
}
