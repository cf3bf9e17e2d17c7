// The WPF report designer's controller and its device element, as DeviceConfigService uses them (no part
// holds them; 036's left-out ReportTreeController.cs and App/ViewModel.cs name the element). Written from
// DeviceConfigService's calls: only the members it calls. A plain stand-in for the designer: its WPF view is in no
// part, so the controller keeps the designer's state and opens no window.
using System;
using System.Collections.Generic;
using System.Data;
using ZalvaRel.Configuration;
using ZENBEZA.Utilities;

namespace ZENBEZA.ConfigurationControl.Reports
{
    /// <summary>
    /// A device shown in the report designer's tree.
    /// </summary>
    internal sealed class WPFGraphicalReportElement
    {
        public ZENBEZADevices DeviceType { get; set; }

        public string DeviceName { get; set; }
    }

    /// <summary>
    /// Holds what the report designer works with: the service's callbacks for adding, deleting and
    /// showing devices, the report device types with their locations and captions, and the free item
    /// positions the service offers for the device being added.
    /// </summary>
    internal sealed class ReportDesignerController
    {
        private readonly IDbCommand command;
        private readonly int panelId;
        private readonly Func<string, string> getText;
        private Action<int, ZENBEZADevices, string, int, string> addDeviceAction;
        private Action<int, ZENBEZADevices, int> deleteDeviceAction;
        private Action<int, ZENBEZADevices> showDeviceAction;
        private Action<int, ZENBEZADevices, string, ZENBEZADevices> toolBoxDeviceCheck;
        private Action<int, WPFGraphicalReportElement, string, ZENBEZADevices> childDeviceCheck;
        private readonly List<string> availableDeviceTypes = new List<string>();
        private readonly Dictionary<ZENBEZADevices, IDictionary<string, DeviceLocation>> deviceLocations =
            new Dictionary<ZENBEZADevices, IDictionary<string, DeviceLocation>>();
        private readonly Dictionary<ZENBEZADevices, string> deviceCaptions = new Dictionary<ZENBEZADevices, string>();
        private List<string> pendingItems;
        private string pendingName = string.Empty;
        private string pendingTitle = string.Empty;
        private TypeMaker typeMaker;
        private bool isNewReport;

        internal ReportDesignerController(IDbCommand command, int panelId, Func<string, string> getText)
        {
            this.command = command;
            this.panelId = panelId;
            this.getText = getText;
        }

        internal void Configure(Action<int, ZENBEZADevices, string, int, string> addDevice)
        {
            addDeviceAction = addDevice;
        }

        internal void Configure(Action<int, ZENBEZADevices, int> deleteDevice)
        {
            deleteDeviceAction = deleteDevice;
        }

        internal void Configure(Action<int, ZENBEZADevices> showDevice)
        {
            showDeviceAction = showDevice;
        }

        internal void Configure(Action<int, ZENBEZADevices, string, ZENBEZADevices> addDeviceCheck)
        {
            toolBoxDeviceCheck = addDeviceCheck;
        }

        internal void Configure(Action<int, WPFGraphicalReportElement, string, ZENBEZADevices> addChildCheck)
        {
            childDeviceCheck = addChildCheck;
        }

        /// <summary>
        /// The device types that can be added, kept as their names.
        /// </summary>
        internal void Configure(Array availableDevices)
        {
            availableDeviceTypes.Clear();
            foreach (object deviceType in availableDevices)
            {
                availableDeviceTypes.Add(deviceType.ToString());
            }
        }

        internal void Configure(ZENBEZADevices deviceType, string caption)
        {
            deviceCaptions[deviceType] = caption;
        }

        internal void Configure(ZENBEZADevices deviceType, IDictionary<string, DeviceLocation> locations)
        {
            deviceLocations[deviceType] = locations;
        }

        /// <summary>
        /// Free item positions for the device being added, with its proposed name and the title.
        /// Positions add up over the calls until they are cleared; name and title are the latest.
        /// </summary>
        internal void Configure(List<string> items, string name, string title)
        {
            if (pendingItems == null)
            {
                pendingItems = new List<string>();
            }

            pendingItems.AddRange(items);
            pendingName = name;
            pendingTitle = title;
        }

        internal void ClearItems()
        {
            pendingItems = null;
            pendingName = string.Empty;
            pendingTitle = string.Empty;
        }

        /// <summary>
        /// The locations were registered again: positions worked out from the old ones are dropped.
        /// </summary>
        internal void Configure()
        {
            ClearItems();
        }

        /// <summary>
        /// Opens the designer on the existing reports.
        /// </summary>
        internal void Configure(TypeMaker maker)
        {
            typeMaker = maker;
            isNewReport = false;
        }

        /// <summary>
        /// Opens the designer on a new report.
        /// </summary>
        internal void ConfigureNew(TypeMaker maker)
        {
            typeMaker = maker;
            isNewReport = true;
        }
    }
}
