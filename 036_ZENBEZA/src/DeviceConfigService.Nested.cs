// The members of DeviceConfigService's nested state classes (declared at the end of DeviceConfigService.cs)
// that the service calls: the filters, selectors and callbacks it hands to LINQ, the device list, the
// report designer and the add-on-location dialog. Written from their callers.
using System.Collections.Generic;
using System.Windows.Forms;
using ZENBEZA.ConfigurationControl;
using ZENBEZA.Utilities;
using ZalvaRel.Configuration;

internal sealed partial class DeviceConfigService
{
    private sealed partial class DelegateCache
    {
        /// <summary>
        /// Loop index of a (loop index, serial number) row.
        /// </summary>
        public int Evaluate(KeyValuePair<int, string> row)
        {
            return row.Key;
        }

        /// <summary>
        /// Report nodes: only entities with a device type have properties to report.
        /// </summary>
        public bool Evaluate(TTreeDeviceData entity)
        {
            return !string.IsNullOrEmpty(entity.DevType);
        }

        /// <summary>
        /// Items to disable when the entity is read-only: those still enabled.
        /// </summary>
        public bool Evaluate(ToolStripItem item)
        {
            return item.Enabled;
        }

        /// <summary>
        /// The toolbar item array is null when the entity has no toolbar items.
        /// </summary>
        public bool Evaluate(IEnumerable<ToolStripItem> items)
        {
            return items != null;
        }

        /// <summary>
        /// Query items: the entries bound to ActivateEditor, which opens the CDC4 plug-in's editor of a
        /// registered device.
        /// </summary>
        public bool EvaluateItem(ToolStripItem item)
        {
            var descriptor = item.Tag as ContextMenuDescriptor;
            return descriptor != null && descriptor.ActionName == StringTable.GetString2(908903856);
        }
    }

    private sealed partial class ReportDeviceFilter
    {
        /// <summary>
        /// The report node of the device kind to add.
        /// </summary>
        public bool Matches(TTreeDeviceData node)
        {
            return node.DevType == reportDeviceKind.ToString();
        }

        /// <summary>
        /// The location of the device the new one is added to: the panel's own location when it is
        /// added to the panel, otherwise the location named like that device.
        /// </summary>
        public bool Matches(KeyValuePair<string, DeviceLocation> location)
        {
            if (reportPanelKind == ZENBEZADevices.PanelDev)
            {
                return location.Value.Location == ELocation.Panel;
            }

            return location.Key == reportCaption;
        }
    }

    private sealed partial class GraphicalReportFilter
    {
        /// <summary>
        /// The report node of the graphical element's device kind.
        /// </summary>
        public bool Matches(TTreeDeviceData node)
        {
            return node.DevType == graphicalElement.DeviceType.ToString();
        }

        /// <summary>
        /// The location of the device the element is added to, as in ReportDeviceFilter.
        /// </summary>
        public bool Matches(KeyValuePair<string, DeviceLocation> location)
        {
            if (reportKind == ZENBEZADevices.PanelDev)
            {
                return location.Value.Location == ELocation.Panel;
            }

            return location.Key == reportCaption;
        }

        /// <summary>
        /// A location that has item positions at all.
        /// </summary>
        public bool MatchesLocation(KeyValuePair<string, DeviceLocation> location)
        {
            return location.Value.ItemsCount > 0;
        }
    }

    private sealed partial class ContextMenuActionState
    {
        /// <summary>
        /// Adds records through the standard add dialog. The device list reloads after a menu action
        /// and then selects the descriptor's NewSelectedItem, so the record the dialog selected is
        /// kept selected. In calendar mode the added record's calendar is opened next.
        /// </summary>
        public void Execute()
        {
            var count = owner.deviceListBox.Items.Count;
            owner.AddNewRecords();
            if (owner.deviceListBox.Items.Count == count || owner.deviceListBox.SelectedIndex < 0)
            {
                menuDescriptor.NewSelectedItem = null;
                return;
            }

            menuDescriptor.NewSelectedItem = owner.deviceListBox.SelectedIndex;
            if (isCalendarMode)
            {
                var item = (DeviceItemData)owner.deviceListBox.SelectedItem;
                new ContextMenuActions(owner.failureLog, owner.GetCommand(),
                                       owner.typeMaker, owner.panelId, owner.propertyParser, owner.typeEditor,
                                       owner.ConfigurationChanged, !owner.isConfigurator && !owner.isApplicationAdmin)
                    .ShowCalendar(item.Index);
            }
        }
    }

    private sealed partial class Cdc4SelectionState
    {
        /// <summary>
        /// The point device with the CDC4 device number.
        /// </summary>
        public bool MatchesPointItem(DeviceItemData item)
        {
            return item.Index == deviceNumber;
        }

        /// <summary>
        /// The loop device with the CDC4 device number.
        /// </summary>
        public bool MatchesLoopItem(DeviceItemData item)
        {
            return item.Index == deviceNumber;
        }
    }

    private sealed partial class SerialNumberSet
    {
        /// <summary>
        /// A (loop index, serial number) row whose serial number the CDC4 plug-in knows.
        /// </summary>
        public bool ContainsSerial(KeyValuePair<int, string> row)
        {
            return serialSet.Contains(row.Value);
        }
    }

    private sealed partial class NewLocationState
    {
        /// <summary>
        /// The dialog's name function: remembers the location the records are added on and names the
        /// record with the processor's name function.
        /// </summary>
        public string HandleDialog(DeviceLocation itemLocation, int itemIndex, string deviceType)
        {
            location = itemLocation;
            return nameFunction != null ? nameFunction(itemLocation, itemIndex, deviceType) : string.Empty;
        }

        /// <summary>
        /// The dialog's add action: creates the records (global number, name) on the remembered
        /// location.
        /// </summary>
        public void HandleDialog(Dictionary<int, string> items)
        {
            owner.CreateRecordsAtLocation(location, items);
        }
    }
}
