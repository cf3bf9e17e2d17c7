/*
 * Drives a report's device tree and the adding of devices to it. The constructor takes the view
 * model from a new ReportTree and hands it the title, the root node, the toolbox entries and the
 * info texts, and it stores the callbacks that run the checks and report changes. Adding a device
 * takes two steps. First StorePending gathers candidate device names, an address and a number.
 * Then AddDeviceFromToolBox or AddChildDevice runs a check callback, opens AddDeviceForm filled
 * from that data and clears the name list. SetInstalledDevice and ToggleExpansion replace the tree
 * source and set node expansion from flattened node lists.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using BraleNix.Config;
using BraleNix.ConfigurationControl.Reports;
using BraleNix.Utilities;
using ZalvaRel.Configuration;

#pragma warning disable 1591 // Отсутствует комментарий XML для открытого видимого типа или члена
internal sealed partial class ReportController
{ // Класс управляет деревом устройств отчёта и добавлением в него устройств.
    
    // Общие поля.
    private int _projectId;
    internal ReportTree tree;
    private Action<int, ATSDevices, int> _channelUpdated;
    private Action<int, ATSDevices> _channelRemoved;
    private Action<int, ATSDevices, string, ATSDevices> _toolBoxDeviceCheck;
    private Action<int, ATSDevices, string, int, string> _addDeviceAction;
    private Action<int, WPFGraphicalReportElement, string, ATSDevices> _childDeviceCheck;
    private ReportViewModel _vm;
    /// <summary>
    /// Null means no candidates are stored; both add paths show the "NA_DC" message instead of the
    /// dialog in that case.
    /// </summary>
    private List<string> _pendingDevices;
    private string _pendingDbAddress;
    private string _pendingNumber;
    /// <summary>
    /// This initializer is replaced by the constructor argument before the field is read.
    /// </summary>
    private Dictionary<ATSDevices, IDictionary<string, DeviceLocation>> _deviceLocations = new Dictionary<ATSDevices, IDictionary<string, DeviceLocation>>();
    private List<string> _availableDeviceTypes = new List<string>();
    
    internal ReportController(int projectId, string title, WPFGraphicalReportElement deviceElement, string panelsInformation, string installedDevicesHalfName, List<ToolBoxElement> toolBoxElements, Dictionary<ATSDevices, IDictionary<string, DeviceLocation>> deviceLocations, Action<int, ATSDevices, string, int, string> addDeviceAction, Action<int, ATSDevices, int> channelUpdated, Action<int, ATSDevices> channelRemoved, Action<int, ATSDevices, string, ATSDevices> toolBoxDeviceCheck, Array availableDevices, Action<int, WPFGraphicalReportElement, string, ATSDevices> childDeviceCheck, bool isEditable)
    { // Конструктор по параметрам инициализирует дерево и модель представления.
        _projectId = projectId;
        _deviceLocations = deviceLocations;
        tree = new ReportTree();
        _channelUpdated = channelUpdated;
        _channelRemoved = channelRemoved;
        _addDeviceAction = addDeviceAction;
        _toolBoxDeviceCheck = toolBoxDeviceCheck;
        _childDeviceCheck = childDeviceCheck;
        // Each value is stored as its ToString text, so enum values become their names; the list
        // is later passed to LoadDeviceFields.
        foreach(object deviceType in availableDevices)
        {
            _availableDeviceTypes.Add(deviceType.ToString());
        } // конец foreach
        // The view model must come from the tree's DataContext as a ReportViewModel, because the
        // lines after it use _vm without a null check.
        _vm = tree.DataContext as ReportViewModel;
        _vm.SetController(this);
        _vm.Title = title;
        _vm.InstalledDevicesItemsSource = new List<WPFGraphicalReportElement> { deviceElement };
        _vm.DevicesTypesItemsSource = toolBoxElements;
        _vm.PanelInfoText = panelsInformation;
        _vm.ListInfoText = installedDevicesHalfName;
        _vm.ifEditable = isEditable; // Доступность редактирования.
    }
    
    internal void ClearPending()
    { // Метод сбрасывает накопленные данные для добавления устройств.
        // Null marks the list as empty; the address and number go back to empty strings.
        _pendingDevices = null;
        _pendingDbAddress = string.Empty;
        _pendingNumber = string.Empty;
    }
    
    // Обработка событий элементов управления.
    internal void SetInstalledDevice(WPFGraphicalReportElement toolBoxElementLink)
    { // Метод заменяет дерево установленных устройств, сохраняя состояние узлов.
        // The old nodes are flattened before the source is replaced, because after the assignment
        // they can no longer be reached through _vm.
        List<WPFGraphicalReportElement> oldInstalledDevices = GetAllDevices((List<WPFGraphicalReportElement>)_vm.InstalledDevicesItemsSource);
        List<WPFGraphicalReportElement> newInstalledDevices = GetAllDevices(new List<WPFGraphicalReportElement> { toolBoxElementLink });
        _vm.InstalledDevicesItemsSource = new List<WPFGraphicalReportElement> { toolBoxElementLink };
        RestoreExpansion(oldInstalledDevices, newInstalledDevices);
    }
    internal void ToggleExpansion()
    { // Метод разворачивает или сворачивает всё дерево устройств.
        // The flag is flipped first, so every node below gets the new value.
        tree.AllExpanded = !tree.AllExpanded;
        // The cast needs the source to be a List; every assignment shown here stores a List.
        List<WPFGraphicalReportElement> installedDiviceList = GetAllDevices((List<WPFGraphicalReportElement>)((ReportViewModel)tree.DeviceTree.DataContext).InstalledDevicesItemsSource);
        // The source becomes a new one-element list holding the current first root node.
        _vm.InstalledDevicesItemsSource = new List<WPFGraphicalReportElement> { ((List<WPFGraphicalReportElement>)((ReportViewModel)tree.DeviceTree.DataContext).InstalledDevicesItemsSource)[0] };
        foreach(WPFGraphicalReportElement device in installedDiviceList)
        {
            device.IsExpanded = tree.AllExpanded;
        } // конец foreach
    }
    internal void AddDeviceFromToolBox(ToolBoxElement toolBoxElementType, string description, WPFGraphicalReportElement reportGraphicalElementLink)
    { // Метод добавляет устройство, выбранное на панели инструментов.
        // A node whose DBIndex and DeviceIndex are both 0 is replaced by the matching tree node; a
        // null result ends the method without a message.
        if(reportGraphicalElementLink.DBIndex == 0 && reportGraphicalElementLink.DeviceIndex == 0)
        {
            reportGraphicalElementLink = ResolveParent(reportGraphicalElementLink);
            if(reportGraphicalElementLink == null)
            {
                return;
            } // конец if
        } // конец if
        // The dialog's owner is tree.Parent cast to Window, so the tree must sit directly inside a
        // Window.
        AddDeviceForm dialog = new AddDeviceForm(_addDeviceAction) { Owner = (Window)tree.Parent, WindowStartupLocation = WindowStartupLocation.CenterOwner };
        try
        {
            // The callback rejects an addition by throwing. NotSupportedException means a type
            // mismatch and IndexOutOfRangeException means the parent is not available. Each shows
            // a message and stops, and any other exception propagates.
            _toolBoxDeviceCheck(reportGraphicalElementLink.DeviceIndex, toolBoxElementType.DeviceType, reportGraphicalElementLink.DeviceName, reportGraphicalElementLink.DeviceType);
        } // конец try
        catch(NotSupportedException)
        {
            MessageBox.Show(string.Format(CultureResources.GetString("Confirm_The_Addition_Type_Mismatch"), toolBoxElementType.DeviceName, reportGraphicalElementLink.DeviceName), CultureResources.GetString("G124_Param_Changing"), MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.OK, MessageBoxOptions.None);
            return;
        } // конец catch
        catch(IndexOutOfRangeException)
        {
            MessageBox.Show(string.Format(CultureResources.GetString("Confirm_The_Adding_NA_Parent"), toolBoxElementType.DeviceName, reportGraphicalElementLink.DeviceName), CultureResources.GetString("G124_Param_Changing"), MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.OK, MessageBoxOptions.None);
            return;
        } // конец catch
        if(_pendingDevices != null)
        {
            // The last argument is true only when the toolbox type is the default ATSDevices
            // value.
            dialog.GetDeviceViewModel().LoadDeviceFields(_pendingDevices, _pendingDbAddress, _pendingNumber, _availableDeviceTypes, toolBoxElementType.DeviceType, description, toolBoxElementType.DeviceType == default(ATSDevices));
            // An empty candidate list loads the fields but never shows the dialog.
            if(_pendingDevices.Count > 0)
            {
                dialog.ShowDialog();
            } // конец if
            // Only the name list is cleared; the stored address and number stay until ClearPending
            // or the next StorePending.
            _pendingDevices = null;
            return;
        } // конец if
        MessageBox.Show(CultureResources.GetString("Confirm_The_Adding_NA_DC"), CultureResources.GetString("G124_Param_Changing"), MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.OK, MessageBoxOptions.None);
    }
    internal void StorePending(List<string> availableDevices, string dbAddress, string number)
    { // Метод накапливает данные для последующего добавления устройств.
        // Candidates build up across calls, while the address and number keep the last call's
        // values. Example: calls with ["A"] and then ["B","C"] leave three names and the second
        // call's address and number.
        if(_pendingDevices == null)
        {
            _pendingDevices = new List<string>();
        } // конец if
        _pendingDevices.AddRange(availableDevices);
        _pendingDbAddress = dbAddress;
        _pendingNumber = number;
    }
    internal void AddChildDevice(WPFGraphicalReportElement reportGraphicalElementLink, WPFGraphicalReportElement reportGraphicalElementLink2)
    { // Метод добавляет дочернее устройство к выбранному узлу.
        // The second argument is the target node and is resolved like the toolbox case; the first
        // is the device being added.
        if(reportGraphicalElementLink2.DBIndex == 0 && reportGraphicalElementLink2.DeviceIndex == 0)
        {
            reportGraphicalElementLink2 = ResolveParent(reportGraphicalElementLink2);
            if(reportGraphicalElementLink2 == null)
            {
                return;
            } // конец if
        } // конец if
        AddDeviceForm dialog = new AddDeviceForm(_addDeviceAction) { Owner = (Window)tree.Parent, WindowStartupLocation = WindowStartupLocation.CenterOwner };
        try
        {
            _childDeviceCheck(reportGraphicalElementLink2.DeviceIndex, reportGraphicalElementLink, reportGraphicalElementLink2.DeviceName, reportGraphicalElementLink2.DeviceType);
        } // конец try
        catch(NotSupportedException)
        {
            MessageBox.Show(CultureResources.GetString("Confirm_The_Addition_Type_Mismatch"), CultureResources.GetString("G124_Param_Changing"), MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.OK, MessageBoxOptions.None);
            return;
        } // конец catch
        catch(IndexOutOfRangeException)
        {
            MessageBox.Show(CultureResources.GetString("Confirm_The_Adding_NA_Parent"), CultureResources.GetString("G124_Param_Changing"), MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.OK, MessageBoxOptions.None);
            return;
        } // конец catch
        if(_pendingDevices == null)
        {
            MessageBox.Show(CultureResources.GetString("Confirm_The_Adding_NA_DC"), CultureResources.GetString("G124_Param_Changing"), MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.OK, MessageBoxOptions.None);
            return;
        } // конец if
        ( (DeviceAddViewModel)dialog.GetDeviceViewModel().addDeviceView.DataContext ).DeviceTypeToAdd = reportGraphicalElementLink.DeviceType;
        ( (DeviceAddViewModel)dialog.GetDeviceViewModel().addDeviceView.DataContext ).DeviceSpecificTypeToAdd = reportGraphicalElementLink.DeviceSpecificType;
        // Here the device's specific type takes the place of the toolbox description.
        dialog.GetDeviceViewModel().LoadDeviceFields(_pendingDevices, _pendingDbAddress, _pendingNumber, _availableDeviceTypes, reportGraphicalElementLink.DeviceType, reportGraphicalElementLink.DeviceSpecificType, reportGraphicalElementLink.DeviceType == default(ATSDevices));
        if(_pendingDevices.Count > 0)
        {
            dialog.ShowDialog();
        } // конец if
        // The list is cleared whether or not the dialog was shown.
        _pendingDevices = null;
    }
    
    internal void NotifyChannelUpdated(int deviceId, ATSDevices boardType, int location)
    { // Метод передаёт сведения об изменении канала устройства.
        _channelUpdated(deviceId, boardType, location);
    }
    internal WPFGraphicalReportElement ResolveParent(WPFGraphicalReportElement reportGraphicalElementLink)
    { // Метод находит узел дерева, соответствующий указанному элементу.
        // A node with no children is returned as it is. Otherwise the flattened tree is searched
        // with TargetFinder.IsParent, and the result may be null, which callers treat as a reason
        // to stop.
        if(reportGraphicalElementLink.ChildrenCount > 0)
        {
            List<WPFGraphicalReportElement> reportElementList = GetAllDevices((List<WPFGraphicalReportElement>)_vm.InstalledDevicesItemsSource);
            return FindElement(reportElementList, reportGraphicalElementLink);
        } // конец if
        return reportGraphicalElementLink;
    }
    internal void NotifyChannelRemoved(int deviceId, ATSDevices boardType)
    { // Метод передаёт сведения об удалении канала устройства.
        _channelRemoved(deviceId, boardType);
    }
    
    // Вспомогательные методы работы с деревом.
    private void RestoreExpansion(List<WPFGraphicalReportElement> oldDevices, List<WPFGraphicalReportElement> newDevices)
    { // Метод переносит состояние узлов из старого дерева в новое и раскрывает новые узлы.
        // A new node that IsSameDevice matches to an old node keeps that node's expansion and is
        // not marked new. Any other node is expanded, marked new and has its ancestors expanded.
        foreach(WPFGraphicalReportElement device in newDevices)
        {
            ExpansionMatcher matcher = new ExpansionMatcher { Element = device };
            WPFGraphicalReportElement oldDevice = oldDevices.Find(matcher.IsSameDevice);
            if(oldDevice != null)
            {
                matcher.Element.IsExpanded = oldDevice.IsExpanded;
                matcher.Element.IsNew = false;
            } // конец if
            else
            {
                matcher.Element.IsExpanded = true;
                matcher.Element.IsNew = true;
                ExpandParents(newDevices, matcher.Element);
            } // конец else
        } // конец foreach
    }
    private void ExpandParents(List<WPFGraphicalReportElement> devices, WPFGraphicalReportElement device)
    { // Метод раскрывает цепочку узлов, ведущих к устройству.
        // Each step searches the whole list again from the node just found and stops only when
        // FindElement returns null.
        WPFGraphicalReportElement deviceElement = FindElement(devices, device);
        if(deviceElement != null)
        {
            deviceElement.IsExpanded = true;
            ExpandParents(devices, deviceElement);
        } // конец if
    }
    private WPFGraphicalReportElement FindElement(List<WPFGraphicalReportElement> devices, WPFGraphicalReportElement device)
    { // Метод ищет в списке узел, соответствующий устройству.
        TargetFinder finder = new TargetFinder { Target = device };
        return devices.Find(finder.IsParent);
    }
    private List<WPFGraphicalReportElement> GetAllDevices(List<WPFGraphicalReportElement> devices)
    { // Метод возвращает плоский список всех узлов дерева.
        // Depth-first pre-order. Example: root R with children A (holding A1) and B gives R, A,
        // A1, B.
        List<WPFGraphicalReportElement> result = new List<WPFGraphicalReportElement>();
        foreach(WPFGraphicalReportElement device in devices)
        {
            result.Add(device);
            if(device.ChildrenList != null && device.ChildrenList.Count > 0)
            {
                // The children are copied into a new List before the recursive call.
                result.AddRange(GetAllDevices(new List<WPFGraphicalReportElement>(device.ChildrenList)));
            } // конец if
        } // конец foreach
        return result;
    }
    
    private sealed partial class ExpansionMatcher
    {
        /// <summary>
        /// Holds the new node that IsSameDevice is evaluated for; one instance per node lets
        /// List.Find take the predicate as a method group.
        /// </summary>
        public WPFGraphicalReportElement Element;
    }
    
    private sealed partial class TargetFinder
    {
        /// <summary>
        /// Holds the node that IsParent is evaluated against during a FindElement search.
        /// </summary>
        public WPFGraphicalReportElement Target;
    }
}
#pragma warning restore 1591 // Отсутствует комментарий XML для открытого видимого типа или члена
