// Joined from ZENBEZA's add-device view model (036 App/DataBindingMagic.cs, DeviceEditorViewModel) as BraleNix's
// DeviceAddViewModel, the add-device dialog's data context (AddDeviceDialogController): its host is the dialog's controller,
// its hidden property and caption names go through 004's string table.
using System.Collections.Generic;
using BraleNix.Config;
using BraleNix.ConfigurationControl.Reports.Framework;
using BraleNix.Utilities;

/// <summary>
/// View model behind the add-device dialog. Every setter raises a change notification, even
/// when the new value equals the old one, so bound controls refresh on each assignment.
/// </summary>
internal sealed class DeviceAddViewModel : ObservableObject
{
    private string _deviceName;
    private int _selectedIndex;
    private string _selectedItem;
    private int _selectedZoneTypeIndex;
    private ATSDevices _deviceTypeToAdd;
    private string _deviceSpecificTypeToAdd;
    private bool _settingZoneType;
    private AddDeviceDialogController _controller;
    private string _headerText;
    /// <summary>
    /// Caption texts start out localized through CultureResources; their setters let the dialog
    /// replace them afterwards.
    /// </summary>
    private string _nameText = CultureResources.GetString(StringTable.Get(908866079));
    private string _locationText = CultureResources.GetString(StringTable.Get(908866102));
    private string _cancelText = CultureResources.GetString(StringTable.Get(908866509));
    private string _zoneTypeText = CultureResources.GetString(StringTable.Get(908866512));
    private string _saveButtonText = CultureResources.GetString(StringTable.Get(908894768));
    private List<string> _possibleDeviceIndexes = new List<string>();
    private List<string> _possibleZoneTypes = new List<string>();

    public DeviceAddViewModel()
    {

    }

    /// <summary>
    /// Must be called before CommitEditor, because _controller stays null until then.
    /// </summary>
    internal void AddHost(AddDeviceDialogController controller)
    {
        _controller = controller;
    }

    public string NameText
    {
        get
        {
            return _nameText;
        }
        set
        {
            _nameText = value;
            RaisePropertyChangedEvent(StringTable.Get(908866539));
        }
    }

    public string DeviceName
    {
        get
        {
            return _deviceName;
        }
        set
        {
            _deviceName = value;
            RaisePropertyChangedEvent(StringTable.Get(908866556));
        }
    }

    public string LocationText
    {
        get
        {
            return _locationText;
        }
        set
        {
            _locationText = value;
            RaisePropertyChangedEvent(StringTable.Get(908866443));
        }
    }

    public string CancelText
    {
        get
        {
            return _cancelText;
        }
        set
        {
            _cancelText = value;
            RaisePropertyChangedEvent(StringTable.Get(908866456));
        }
    }

    public string SaveButtonText
    {
        get
        {
            return _saveButtonText;
        }
        set
        {
            _saveButtonText = value;
            RaisePropertyChangedEvent(StringTable.Get(908866487));
        }
    }

    /// <summary>
    /// Setting the property notifies bindings, but changing the list in place does not, because
    /// List&lt;T&gt; raises no collection events. Assign a new list to refresh the view.
    /// </summary>
    public List<string> PossibleDeviceIndexes
    {
        get
        {
            return _possibleDeviceIndexes;
        }
        set
        {
            _possibleDeviceIndexes = value;
            RaisePropertyChangedEvent(StringTable.Get(908866370));
        }
    }

    public List<string> PossibleZoneTypes
    {
        get
        {
            return _possibleZoneTypes;
        }
        set
        {
            _possibleZoneTypes = value;
            RaisePropertyChangedEvent(StringTable.Get(908866406));
        }
    }

    public int SelectedIndex
    {
        get
        {
            return _selectedIndex;
        }
        set
        {
            _selectedIndex = value;
            RaisePropertyChangedEvent(StringTable.Get(908866430));
        }
    }

    public int SelectedZoneTypeIndex
    {
        get
        {
            return _selectedZoneTypeIndex;
        }
        set
        {
            _selectedZoneTypeIndex = value;
            RaisePropertyChangedEvent(StringTable.Get(908866314));
        }
    }

    public string DeviceSpecificTypeToAdd
    {
        get
        {
            return _deviceSpecificTypeToAdd;
        }
        set
        {
            _deviceSpecificTypeToAdd = value;
            RaisePropertyChangedEvent(StringTable.Get(908866350));
        }
    }

    public string SelectedItem
    {
        get
        {
            return _selectedItem;
        }
        set
        {
            _selectedItem = value;
            RaisePropertyChangedEvent(StringTable.Get(908868800));
        }
    }

    public string ZoneTypeText
    {
        get
        {
            return _zoneTypeText;
        }
        set
        {
            _zoneTypeText = value;
            RaisePropertyChangedEvent(StringTable.Get(908868829));
        }
    }

    public ATSDevices DeviceTypeToAdd
    {
        get
        {
            return _deviceTypeToAdd;
        }
        set
        {
            _deviceTypeToAdd = value;
            RaisePropertyChangedEvent(StringTable.Get(908868842));
        }
    }

    /// <summary>
    /// Bound flag only; nothing in this class reads it.
    /// </summary>
    public bool SettingZoneType
    {
        get
        {
            return _settingZoneType;
        }
        set
        {
            _settingZoneType = value;
            RaisePropertyChangedEvent(StringTable.Get(908868740));
        }
    }

    public string HeaderText
    {
        get
        {
            return _headerText;
        }
        set
        {
            _headerText = value;
            RaisePropertyChangedEvent(StringTable.Get(908868766));
        }
    }

    /// <summary>
    /// Hands the save over to the controller. This throws NullReferenceException if AddHost
    /// was never called.
    /// </summary>
    internal void CommitEditor()
    {
        _controller.NotifyAdd();
    }
}
