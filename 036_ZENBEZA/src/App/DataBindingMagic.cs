/*
 * Backs the device-editing dialog and the configuration tree view of a WPF UI.
 * DeviceEditorViewModel holds the label texts, the entered name, the selectable index and
 * zone-type lists and the current selections. Every property setter stores its value and then
 * raises a property-changed notification so bound controls refresh. The view model forwards a
 * commit to the controller handed to it through SetEditor, so SetEditor must run before
 * CommitEditor. The converters below take a TreeViewItem as the bound value, read its data item as
 * a WPFGraphicalReportElement or look at its position among its siblings, and return a bool that
 * drives context-menu availability; all of them convert one way only.
 */
using ZENBEZA.Config;
using ZENBEZA.ConfigurationControl.Reports;
using ZENBEZA.ConfigurationControl.Reports.Framework;
using ZENBEZA.Utilities;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Data;

namespace App
{
    /// <summary>
    /// Setters neither compare with the old value nor validate, so assigning the same value again
    /// still raises a change notification.
    /// </summary>
    internal sealed class DeviceEditorViewModel : ObservableObject
    {
        private string _deviceName;
        private int _selectedIndex;
        private string _selectedItem;
        private int _selectedZoneTypeIndex;
        private ZENBEZADevices _deviceTypeToAdd;
        private string _deviceSpecificTypeToAdd;
        private bool _settingZoneType;
        /// <summary>
        /// Assigned only through SetEditor; it stays null until then, and CommitEditor dereferences
        /// it.
        /// </summary>
        private AddDeviceController _controller;
        private string _headerText;
        /// <summary>
        /// The label texts are looked up through CultureResources once, when the instance is
        /// created; a later culture change does not refresh them unless their setters are called.
        /// </summary>
        private string _nameText = CultureResources.GetString(StringTable.GetString2(908866079));
        private string _locationText = CultureResources.GetString(StringTable.GetString2(908866102));
        private string _cancelText = CultureResources.GetString(StringTable.GetString2(908866509));
        private string _zoneTypeText = CultureResources.GetString(StringTable.GetString2(908866512));
        private string _saveButtonText = CultureResources.GetString(StringTable.GetString2(908894768));
        /// <summary>
        /// Both lists start empty rather than null, so bindings have a collection to enumerate
        /// before any list is assigned. Replacing a list through its setter raises a notification,
        /// but adding to the existing List in place does not.
        /// </summary>
        private List<string> _possibleDeviceIndexes = new List<string>();
        private List<string> _possibleZoneTypes = new List<string>();

        public DeviceEditorViewModel()
        {

        }

        /// <summary>
        /// Stores the controller that CommitEditor forwards to; a later call replaces the earlier
        /// one.
        /// </summary>
        internal void SetEditor(AddDeviceController controller)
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
                RaisePropertyChangedEvent(StringTable.GetString2(908866539));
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
                RaisePropertyChangedEvent(StringTable.GetString2(908866556));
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
                RaisePropertyChangedEvent(StringTable.GetString2(908866443));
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
                RaisePropertyChangedEvent(StringTable.GetString2(908866456));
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
                RaisePropertyChangedEvent(StringTable.GetString2(908866487));
            }
        }

        public List<string> PossibleDeviceIndexes
        {
            get
            {
                return _possibleDeviceIndexes;
            }
            set
            {
                _possibleDeviceIndexes = value;
                RaisePropertyChangedEvent(StringTable.GetString2(908866370));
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
                RaisePropertyChangedEvent(StringTable.GetString2(908866406));
            }
        }

        /// <summary>
        /// Stored without any range check; nothing in this class ties the index to the length of
        /// either list.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return _selectedIndex;
            }
            set
            {
                _selectedIndex = value;
                RaisePropertyChangedEvent(StringTable.GetString2(908866430));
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
                RaisePropertyChangedEvent(StringTable.GetString2(908866314));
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
                RaisePropertyChangedEvent(StringTable.GetString2(908866350));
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
                RaisePropertyChangedEvent(StringTable.GetString2(908868800));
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
                RaisePropertyChangedEvent(StringTable.GetString2(908868829));
            }
        }

        public ZENBEZADevices DeviceTypeToAdd
        {
            get
            {
                return _deviceTypeToAdd;
            }
            set
            {
                _deviceTypeToAdd = value;
                RaisePropertyChangedEvent(StringTable.GetString2(908868842));
            }
        }

        public bool SettingZoneType
        {
            get
            {
                return _settingZoneType;
            }
            set
            {
                _settingZoneType = value;
                RaisePropertyChangedEvent(StringTable.GetString2(908868740));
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
                RaisePropertyChangedEvent(StringTable.GetString2(908868766));
            }
        }

        /// <summary>
        /// Hands the commit to the controller; calling it before SetEditor throws a
        /// NullReferenceException because _controller is still null.
        /// </summary>
        internal void CommitEditor()
        {
            _controller.Submit();
        }
    }

    /// <summary>
    /// Converter to fetch DeviceType and check if it matches Cluster type to activate context menu
    /// for virtual grouping node
    /// </summary>
    internal sealed class DeviceTypeFilterConverter : IValueConverter
    {        
        /// <summary>
        /// Value must be a TreeViewItem. The test uses this node's own DataContext.
        /// </summary>
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {            
            // Returns null for a root node.
            ItemsControl itemsControl = ItemsControl.ItemsControlFromItemContainer((TreeViewItem)value);
            // The direct cast yields null when DataContext is null, which the check below handles,
            // but it throws InvalidCastException when DataContext holds some other type.
            WPFGraphicalReportElement wpfReportElement = (WPFGraphicalReportElement)(((TreeViewItem)value).DataContext);
            if ((wpfReportElement != null))
            {
                // True for a Cluster node whatever its grouping flag, or for a Panel node that is
                // not a grouping node; for example, a Panel grouping node gives false.
                return (wpfReportElement.DeviceType == ZENBEZADevices.Cluster) || (!wpfReportElement.IfDeviceTypeGroupingNode && wpfReportElement.DeviceType == ZENBEZADevices.Panel);
            }
                        
            // A node with no data item gets false, so the bound menu stays off.
            return false;
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {            
            // Bindings that use this converter must be one-way; any write back from the target
            // throws.
            throw new Exception("The method or operation is not implemented.");
        }
    }

    /// <summary>
    /// Converter to fetch DeviceType and check if it matches virtual grouping node(Panel/Cluster..)
    /// </summary>
    internal sealed class GroupingNodeConverter2 : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {            
            // Unlike DeviceTypeFilterConverter there is no null check here, so the node's
            // DataContext must hold a WPFGraphicalReportElement.
            WPFGraphicalReportElement wpfReportElement = (WPFGraphicalReportElement)(((TreeViewItem)value).DataContext);            
            // True only for grouping nodes whose device type is neither Panel nor ClusterGroup.
            return wpfReportElement.IfDeviceTypeGroupingNode && 
                wpfReportElement.DeviceType != ZENBEZADevices.Panel && wpfReportElement.DeviceType != ZENBEZADevices.ClusterGroup;
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {            
            throw new Exception("The method or operation is not implemented.");
        }
    }

    /// <summary>
    /// Converter to fetch DeviceType to check if its the last node in the Tree, to exclude 
    /// PopupMenu being called from it.
    /// </summary>    
    internal sealed class IsLastItemConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {            
            TreeViewItem currNode = (TreeViewItem)value;
            ItemsControl itemsControl = ItemsControl.ItemsControlFromItemContainer(currNode);
            // Compares the node's data item with the last entry of its parent's Items collection
            // using the == operator. For example, with three siblings only the third gives true.
            // The node needs a parent ItemsControl, because itemsControl is used directly.
            if ((WPFGraphicalReportElement)currNode.DataContext == (WPFGraphicalReportElement)itemsControl.Items[itemsControl.Items.Count - 1])
                return true;
            return false;
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {            
            throw new Exception("The method or operation is not implemented.");
        }
    }

    /// <summary>
    /// Converter to fetch data context to check if it has any children nodes.
    /// </summary>
    internal sealed class LeafDeviceConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {            
            WPFGraphicalReportElement wpfReportElement = (WPFGraphicalReportElement)(((TreeViewItem)value).DataContext);
            // A leaf here is any node whose ChildrenCount is zero, except Panel and ClusterGroup
            // nodes, which never count as leaves even when they have no children.
            return wpfReportElement.ChildrenCount == 0 && 
                wpfReportElement.DeviceType != ZENBEZADevices.Panel && wpfReportElement.DeviceType != ZENBEZADevices.ClusterGroup;
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {            
            throw new Exception("The method or operation is not implemented.");
        }
    }

    /// <summary>
    /// Converter to fetch data context to check if the node is both the first and the last node on its level,
    /// to exclude PopupMenu being called from it.
    /// </summary>
    internal sealed class IsOnlyItemConverter : IValueConverter
    {

        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            TreeViewItem currNode = (TreeViewItem)value;
            ItemsControl itemsControl = ItemsControl.ItemsControlFromItemContainer(currNode);
            // Index 0 and index Count - 1 coincide only when the parent holds exactly one item.
            // With Count = 1, 0 == 0 gives true; with Count = 3, 0 != 2 gives false.
            return (itemsControl.ItemContainerGenerator.IndexFromContainer(currNode) == 0 && itemsControl.ItemContainerGenerator.IndexFromContainer(currNode) == itemsControl.Items.Count - 1);
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {            
            throw new Exception("The method or operation is not implemented.");
        }
    }
}
