// The report designer as DeviceConfigService opens it (no part holds this controller; 036's
// ReportTreeController and App view models are the designer it opens): written from
// DeviceConfigService's calls. It collects the service's callbacks, the device kinds with their
// captions and locations, and, once the service hands it the type maker, opens the designer: the
// report tree (ReportTreeController over the ReportTree view) in a window of its own, rooted at the
// panel. The item positions the service offers for a device being added go to the tree.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using ZalvaRel.Configuration;
using ZENBEZA.Utilities;

namespace ZENBEZA.ConfigurationControl.Reports
{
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
        private Array availableDevices = new object[0];
        private readonly Dictionary<ZENBEZADevices, IDictionary<string, DeviceLocation>> deviceLocations =
            new Dictionary<ZENBEZADevices, IDictionary<string, DeviceLocation>>();
        private readonly Dictionary<ZENBEZADevices, string> deviceCaptions = new Dictionary<ZENBEZADevices, string>();
        private TypeMaker typeMaker;
        private ReportTreeController tree;

        internal ReportDesignerController(IDbCommand command, int panelId, Func<string, string> getText)
        {
            this.command = command;
            this.panelId = panelId;
            this.getText = getText;
        }

        /// <summary>
        /// The designer's tree, once it is open.
        /// </summary>
        internal ReportTreeController Tree => tree;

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
        /// The device kinds a device can be added as.
        /// </summary>
        internal void Configure(Array availableDevices)
        {
            this.availableDevices = availableDevices;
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
        /// Free item positions for the device being added, with its proposed name and the title: they
        /// go to the tree's next add (positions add up until cleared).
        /// </summary>
        internal void Configure(List<string> items, string name, string title)
        {
            tree?.QueueDeviceNames(items, name, title);
        }

        internal void ClearItems()
        {
            tree?.ClearPending();
        }

        /// <summary>
        /// The locations were registered again: positions worked out from the old ones are dropped.
        /// </summary>
        internal void Configure()
        {
            ClearItems();
        }

        /// <summary>
        /// Opens the designer on the existing reports (read only until edit mode is switched on).
        /// </summary>
        internal void Configure(TypeMaker maker)
        {
            Open(maker, false);
        }

        /// <summary>
        /// Opens the designer on a new report.
        /// </summary>
        internal void ConfigureNew(TypeMaker maker)
        {
            Open(maker, true);
        }

        private void Open(TypeMaker maker, bool isNew)
        {
            typeMaker = maker;
            string panelCaption;
            deviceCaptions.TryGetValue(ZENBEZADevices.Panel, out panelCaption);
            var root = new WPFGraphicalReportElement { DeviceType = ZENBEZADevices.Panel, DeviceName = panelCaption, DeviceIndex = panelId, IsExpanded = true };
            List<ToolBoxElement> toolbox = deviceCaptions.Select(caption => new ToolBoxElement { DeviceType = caption.Key, DeviceName = caption.Value }).ToList();
            tree = new ReportTreeController(panelId, panelCaption, root, panelCaption, toolbox.Count.ToString(), toolbox, deviceLocations,
                addDeviceAction, deleteDeviceAction, showDeviceAction, toolBoxDeviceCheck, availableDevices, childDeviceCheck, isNew);
            new Window { Title = panelCaption, Content = tree.ReportTreeControl, SizeToContent = SizeToContent.WidthAndHeight }.Show();
        }
    }
}
