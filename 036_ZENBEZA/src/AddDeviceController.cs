/*
 * Drives an AddDevice view. The constructor takes the view model from the view and links it back
 * to this controller. SetupView fills in the choices and defaults, and Submit passes the user's
 * selection to the callback given at construction.
 */
using System;
using System.Collections.Generic;
using ZENBEZA.Utilities;
using ZENBEZA.ConfigurationControl.Reports;

internal sealed class AddDeviceController
{
    private App.DeviceEditorViewModel mViewModel;
    private Action<int, ZENBEZADevices, string, int, string> mAddDevice;
    internal AddDevice addDeviceView;

    public AddDeviceController(Action<int, ZENBEZADevices, string, int, string> iAddDevice)
    {
        addDeviceView = new AddDevice();
        mAddDevice = iAddDevice;
        // The view model comes from the view's DataContext. SetEditor lets the view model reach
        // this controller.
        mViewModel = addDeviceView.DataContext as App.DeviceEditorViewModel;
        mViewModel.SetEditor(this);
    }

    internal void SetupView(List<string> iDeviceIndexes, string iDeviceName, string iHeaderText, List<string> iZoneTypes, ZENBEZADevices iDeviceType, string iDeviceSpecificType, bool iSettingZoneType)
    {
        mViewModel.PossibleDeviceIndexes = iDeviceIndexes;
        // Each setup starts from the first possible index.
        mViewModel.SelectedIndex = 0;
        mViewModel.DeviceName = iDeviceName;
        mViewModel.HeaderText = iHeaderText;
        mViewModel.PossibleZoneTypes = iZoneTypes;
        mViewModel.DeviceTypeToAdd = iDeviceType;
        mViewModel.DeviceSpecificTypeToAdd = iDeviceSpecificType;
        mViewModel.SettingZoneType = iSettingZoneType;
    }

    internal void Submit()
    {
        // The index is parsed from the selected text: the part after the first '(' has a
        // string-table token removed and is trimmed. Text without '(' or without a number there
        // throws.
        int deviceIndex = int.Parse(mViewModel.SelectedItem.Split(new char[] { '(' })[1].Replace(StringTable.GetString2(908903759), string.Empty).Trim());
        // The zone type is passed one-based, so selection 0 becomes 1.
        mAddDevice(deviceIndex, mViewModel.DeviceTypeToAdd, mViewModel.DeviceName, mViewModel.SelectedZoneTypeIndex + 1, mViewModel.DeviceSpecificTypeToAdd);
    }
}
