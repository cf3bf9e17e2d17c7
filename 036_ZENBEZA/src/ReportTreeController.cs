/*
 * Drives a device tree view for one panel. The constructor binds a ReportTree control's
 * ReportToolboxViewModel to a title, info texts, toolbox entries and a single root element, and
 * keeps the callbacks it is given for adding, loading, deleting and expansion. An add request
 * first resolves the target element and runs the add or load callback. It then opens an
 * AddDeviceForm filled from names queued through QueueDeviceNames, and clears that queue.
 * Replacing or toggling the tree works on a flattened list of every element, which carries
 * expansion state across trees and finds parents by their parent index and type.
 */
using System.Collections.Generic;
using System.Windows;

using App;

using ZENBEZA.ConfigurationControl.Reports;
using ZENBEZA.Config;
using ZENBEZA.Utilities;

using UdPluginApi;

using Window = System.Windows.Window;

/// <summary>
/// Controls the popup window to ask about adding devices.
/// </summary>
internal sealed class ReportTreeController
{
  private readonly int panelIndex;

  /// <summary>
  /// Represents the tree of devices.
  /// </summary>
  internal ReportTree ReportTreeControl;

  private System.Action<int, ZENBEZA.Utilities.ZENBEZADevices, int> msetPanelExpanded;
  private System.Action<int, ZENBEZA.Utilities.ZENBEZADevices> minvokeSetPanelExpanded;
  private System.Action<int, ZENBEZA.Utilities.ZENBEZADevices, string, ZENBEZA.Utilities.ZENBEZADevices> maddDevice;
  private System.Action<int, ZENBEZA.Utilities.ZENBEZADevices, string, int, string> mdeleteDevice;
  private System.Action<int, WPFGraphicalReportElement, string, ZENBEZA.Utilities.ZENBEZADevices> mloadDevice;
  private ReportToolboxViewModel additionalProp;
  /// <summary>
  /// Names queued by QueueDeviceNames. Null means nothing is queued, which the add methods report
  /// as a missing location, and they set it back to null once the dialog has been set up.
  /// </summary>
  private List<string> additionialDevices;
  /// <summary>
  /// Table and key list from the most recent QueueDeviceNames call. Later calls overwrite them
  /// rather than append, and only ClearPending resets them.
  /// </summary>
  private string additionialKeyList;
  private string additionialTable;
  private Dictionary<ZENBEZADevices, System.Collections.Generic.IDictionary<string, ZalvaRel.Configuration.DeviceLocation>> missingDevicesAndTypes = new Dictionary<ZENBEZADevices, System.Collections.Generic.IDictionary<string, ZalvaRel.Configuration.DeviceLocation>>();
  /// <summary>
  /// String forms of the constructor's interlocks array, passed unchanged to every SetupView call.
  /// </summary>
  private List<string> interlocks = new List<string>();

  /// <summary>
  /// Initializes a new instance of the <see cref="ReportTreeController"/> class.
  /// </summary>
  internal ReportTreeController(int panelIndex, string title, WPFGraphicalReportElement installedDevices, string panelInfo, string listInfo,
    List<ToolBoxElement> devices, Dictionary<ZENBEZADevices, System.Collections.Generic.IDictionary<string, ZalvaRel.Configuration.DeviceLocation>> missingDevicesAndTypes,
    System.Action<int, ZENBEZADevices, string, int, string> deleteDevice,
    System.Action<int, ZENBEZADevices, int> setpanelExpanded,
    System.Action<int, ZENBEZADevices> invokeSetPanelExpanded,
    System.Action<int, ZENBEZADevices, string, ZENBEZADevices> addDevice, System.Array interlocks,
    System.Action<int, WPFGraphicalReportElement, string, ZENBEZADevices> loadDevice, bool ifEditable)
  {
    this.panelIndex = panelIndex;
    this.missingDevicesAndTypes = missingDevicesAndTypes;
    this.ReportTreeControl = new ReportTree();
    this.msetPanelExpanded = setpanelExpanded;
    this.minvokeSetPanelExpanded = invokeSetPanelExpanded;
    this.mdeleteDevice = deleteDevice;
    this.maddDevice = addDevice;
    // Each element is stored through ToString, so the array may hold any element type, but a null
    // element throws NullReferenceException here.
    foreach (object item in interlocks)
    {
      this.interlocks.Add(item.ToString());
    }

    // The view model comes from the new control's DataContext and gets a back-reference through
    // SetController before its properties are set. The as-cast gives null if the context is
    // another type, and the next line then throws.
    this.additionalProp = this.ReportTreeControl.DataContext as ReportToolboxViewModel;
    this.additionalProp.SetController(this);
    this.additionalProp.Title = title;
    // The tree always gets a one-item list holding the root element, and other methods read that
    // list back by casting it to List and taking index 0.
    this.additionalProp.InstalledDevicesItemsSource = new System.Collections.Generic.List<WPFGraphicalReportElement>() { installedDevices };
    this.additionalProp.DevicesTypesItemsSource = devices;
    this.additionalProp.PanelInfoText = panelInfo;
    this.additionalProp.ListInfoText = listInfo;
    this.additionalProp.ifEditable = ifEditable;
    this.mloadDevice = loadDevice;
  }

  /// <summary>
  /// After this, the next add finds nothing queued and warns about a missing location until names
  /// are queued again.
  /// </summary>
  internal void ClearPending()
  {
    this.additionialDevices = null;
    this.additionialKeyList = string.Empty;
    this.additionialTable = string.Empty;
  }

  internal void SetInstalledElement(WPFGraphicalReportElement device)
  {
    // Both trees are flattened before the root is replaced, because the old tree can only be read
    // from the items source while it is still assigned.
    var currentDevices = this.getExpandedDevices((System.Collections.Generic.List<WPFGraphicalReportElement>)this.additionalProp.InstalledDevicesItemsSource);
    var selectedDevice = this.getExpandedDevices(new System.Collections.Generic.List<WPFGraphicalReportElement> { device });
    this.additionalProp.InstalledDevicesItemsSource = new System.Collections.Generic.List<WPFGraphicalReportElement>() { device };
    // New elements that match old ones keep their expanded state, while elements not found in the
    // old tree are marked new and expanded along with their ancestors.
    this.CheckExpanded(currentDevices, selectedDevice);
  }

  internal void ToggleExpansion()
  {
    this.ReportTreeControl.IsAllExpanded = !this.ReportTreeControl.IsAllExpanded;
    System.Collections.Generic.List<WPFGraphicalReportElement> devices = this.getExpandedDevices((System.Collections.Generic.List<WPFGraphicalReportElement>)((ReportToolboxViewModel)this.ReportTreeControl.DevicesTreeView.DataContext).InstalledDevicesItemsSource);
    // A new list object holding the same root is assigned, so the items source changes reference
    // although its content stays the same. The loop then sets every element, not only the root, to
    // the new flag.
    this.additionalProp.InstalledDevicesItemsSource = new System.Collections.Generic.List<WPFGraphicalReportElement>() { ((System.Collections.Generic.List<WPFGraphicalReportElement>)((ReportToolboxViewModel)this.ReportTreeControl.DevicesTreeView.DataContext).InstalledDevicesItemsSource)[0] };
    foreach (WPFGraphicalReportElement report in devices)
    {
      report.IsExpanded = this.ReportTreeControl.IsAllExpanded;
    }
  }

  internal void AddDevice(ToolBoxElement toolBoxElement, string deviceName, WPFGraphicalReportElement installedDevice)
  {
    // An element with zero in both DBIndex and DeviceIndex goes through ResolveElement. That gives
    // its parent when it has children, itself when it has none, and null when no parent is found,
    // which ends the add without a message.
    if (installedDevice.DBIndex == 0 && installedDevice.DeviceIndex == 0)
    {
      installedDevice = this.ResolveElement(installedDevice);
      if (installedDevice == null)
      {
        return;
      }
    }

    // The form gets the delete callback and is centred on the control's parent, which must be a
    // Window or the cast throws.
    AddDeviceForm newDeviceWindow = new AddDeviceForm(this.mdeleteDevice)
    {
      Owner = (Window)this.ReportTreeControl.Parent,
      WindowStartupLocation = WindowStartupLocation.CenterOwner,
    };
    try
    {
      // The add callback receives the resolved element's index, name and type plus the toolbox
      // type. The two caught exception types become warning boxes filled with both device names
      // and end the add, and any other exception propagates.
      this.maddDevice.Invoke(installedDevice.DeviceIndex, toolBoxElement.DeviceType, installedDevice.DeviceName, installedDevice.DeviceType);
    }
    catch (System.NotSupportedException)
    {
      MessageBox.Show(string.Format(CultureResources.GetString("PopupForm_Message_Unsupported_Device"), toolBoxElement.DeviceName, installedDevice.DeviceName), CultureResources.GetString("PopupForm_MessageHeader_Warning"), MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);
      return;
    }
    catch (System.IndexOutOfRangeException)
    {
      MessageBox.Show(string.Format(CultureResources.GetString("PopupForm_Message_Index_Exception"), toolBoxElement.DeviceName, installedDevice.DeviceName), CultureResources.GetString("PopupForm_MessageHeader_Warning"), MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);
      return;
    }

    // The queue is checked only after the callback, so names queued before or during it are used.
    if (this.additionialDevices != null)
    {
      // The last argument is true only when a Panel is being added.
      newDeviceWindow.getPopup().SetupView(this.additionialDevices, this.additionialTable, this.additionialKeyList, this.interlocks, toolBoxElement.DeviceType, deviceName, toolBoxElement.DeviceType == ZENBEZADevices.Panel);
      // With an empty queue the view is still set up but no dialog opens. Either way the queue is
      // cleared afterwards, while the table and key list remain.
      if (this.additionialDevices.Count > 0)
      {
        newDeviceWindow.ShowDialog();
      }

      this.additionialDevices = null;
    }
    else
    {
      MessageBox.Show(CultureResources.GetString("PopupForm_Message_No_Location"), CultureResources.GetString("PopupForm_MessageHeader_Warning"), MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);
      return;
    }
  }

  internal void QueueDeviceNames(List<string> additialDevices, string table, string keyList)
  {
    if (this.additionialDevices == null)
    {
      this.additionialDevices = new List<string>();
    }

    // Repeated calls append, e.g. queuing [A] and then [B, C] gives [A, B, C], while the table and
    // key list keep only the last values given.
    this.additionialDevices.AddRange(additialDevices);

    this.additionialTable = table;
    this.additionialKeyList = keyList;
  }

  internal void AddChildDevice(WPFGraphicalReportElement deviceToAdd, WPFGraphicalReportElement installedDevice)
  {
    if (installedDevice.DBIndex == 0 && installedDevice.DeviceIndex == 0)
    {
      installedDevice = this.ResolveElement(installedDevice);
      if (installedDevice == null)
      {
        return;
      }
    }

    AddDeviceForm newDeviceWindow = new AddDeviceForm(this.mdeleteDevice)
    {
      Owner = (Window)this.ReportTreeControl.Parent,
      WindowStartupLocation = WindowStartupLocation.CenterOwner,
    };
    try
    {
      // Unlike AddDevice, the load callback receives the element to add itself, and the warnings
      // are shown without device names.
      this.mloadDevice.Invoke(installedDevice.DeviceIndex, deviceToAdd, installedDevice.DeviceName, installedDevice.DeviceType);
    }
    catch (System.NotSupportedException)
    {
      MessageBox.Show(CultureResources.GetString("PopupForm_Message_Unsupported_Device"), CultureResources.GetString("PopupForm_MessageHeader_Warning"), MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);
      return;
    }
    catch (System.IndexOutOfRangeException)
    {
      MessageBox.Show(CultureResources.GetString("PopupForm_Message_Index_Exception"), CultureResources.GetString("PopupForm_MessageHeader_Warning"), MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);
      return;
    }

    // As in AddDevice, without queued names no location is known and the user is warned instead.
    if (this.additionialDevices == null)
    {
      MessageBox.Show(CultureResources.GetString("PopupForm_Message_No_Location"), CultureResources.GetString("PopupForm_MessageHeader_Warning"), MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);
      return;
    }

    ((DeviceEditorViewModel)newDeviceWindow.getPopup().addDeviceView.DataContext).DeviceTypeToAdd = deviceToAdd.DeviceType;
    ((DeviceEditorViewModel)newDeviceWindow.getPopup().addDeviceView.DataContext).DeviceSpecificTypeToAdd = deviceToAdd.DeviceSpecificType;

    // The popup's view model gets the element's type and specific type first, and the specific
    // type also takes the place of the device name that AddDevice passes here.
    newDeviceWindow.getPopup().SetupView(this.additionialDevices, this.additionialTable, this.additionialKeyList, this.interlocks, deviceToAdd.DeviceType, deviceToAdd.DeviceSpecificType, deviceToAdd.DeviceType == ZENBEZADevices.Panel);

    if (this.additionialDevices.Count > 0)
    {
      newDeviceWindow.ShowDialog();
    }

    this.additionialDevices = null;
  }

  /// <summary>
  /// Forwards an expansion change straight to the setpanelExpanded callback given to the
  /// constructor. NotifyDeviceChanged does the same with the invoke callback, passing no expansion
  /// value.
  /// </summary>
  internal void NotifyValueChanged(int index, ZENBEZADevices panelType, int expanded)
  {
    this.msetPanelExpanded.Invoke(index, panelType, expanded);
  }

  internal WPFGraphicalReportElement ResolveElement(WPFGraphicalReportElement device)
  {
    // Only elements with children are looked up in the flattened tree. The result is the element
    // matching their parent fields, or null for the root or when no such element exists.
    if (device.ChildrenCount > 0)
    {
      var devicelist = this.getExpandedDevices((System.Collections.Generic.List<WPFGraphicalReportElement>)this.additionalProp.InstalledDevicesItemsSource);
      return this.getParent(devicelist, device);
    }
    else
    {
      return device;
    }
  }

  internal void NotifyDeviceChanged(int index, ZENBEZADevices panelType)
  {
    this.minvokeSetPanelExpanded.Invoke(index, panelType);
  }

  private void CheckExpanded(System.Collections.Generic.List<WPFGraphicalReportElement> devices, System.Collections.Generic.List<WPFGraphicalReportElement> selectedDevice)
  {
    foreach (WPFGraphicalReportElement element in selectedDevice)
    {
      // Old and new elements count as the same when DeviceIndex, DeviceType and DBIndex all match,
      // and IsExpanded is then copied from the old one.
      WPFGraphicalReportElement reportToBeChecked = devices.Find(x => x.DeviceIndex.Equals(element.DeviceIndex)
        && x.DeviceType.Equals(element.DeviceType) && x.DBIndex.Equals(element.DBIndex));
      if (reportToBeChecked != null)
      {
        element.IsExpanded = reportToBeChecked.IsExpanded;
        element.IsNew = false;
      }
      else
      {
        element.IsExpanded = true;
        element.IsNew = true;
        // An element absent from the old tree is opened, and its ancestors in the new tree are
        // opened as well so it is visible.
        this.CheckExpanded(selectedDevice, element);
      }
    }
  }

  private void CheckExpanded(System.Collections.Generic.List<WPFGraphicalReportElement> devices, WPFGraphicalReportElement reportToBeChecked)
  {
    // Walks upward one parent at a time until getParent finds none. For example, a new element
    // under B under root A expands B, then A, then stops.
    WPFGraphicalReportElement parent = this.getParent(devices, reportToBeChecked);
    if (parent != null)
    {
      parent.IsExpanded = true;
      this.CheckExpanded(devices, parent);
    }
  }

  private WPFGraphicalReportElement getParent(System.Collections.Generic.List<WPFGraphicalReportElement> devices, WPFGraphicalReportElement target)
  {
    // A parent matches on DeviceIndex and type only, not DBIndex, and the first element with those
    // values is taken.
    return devices.Find(x => x.DeviceIndex.Equals(target.ParentDeviceIndex)
        && x.DeviceType.Equals((ZENBEZADevices)target.ParentDeviceType));
  }

  /// <summary>
  /// Flattens depth-first, with each element followed by all its descendants and IsExpanded not
  /// consulted. For example, root A with children B (which has child C) and D gives A, B, C, D.
  /// </summary>
  private System.Collections.Generic.List<WPFGraphicalReportElement> getExpandedDevices(System.Collections.Generic.List<WPFGraphicalReportElement> devices)
  {
    System.Collections.Generic.List<WPFGraphicalReportElement> result = new System.Collections.Generic.List<WPFGraphicalReportElement>();
    foreach (WPFGraphicalReportElement device in devices)
    {
      result.Add(device);

      if (device.ChildrenList != null && device.ChildrenList.Count > 0)
      {
        result.AddRange(this.getExpandedDevices(new System.Collections.Generic.List<WPFGraphicalReportElement>(device.ChildrenList)));
      }
    }

    return result;
  }
}
