extern alias BraleNixParts;
using System;
using System.Collections.Generic;
using BraleNixParts::BraleNix.CommandControl;
using global::BraleNix.Utilities;
using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using Xunit;

namespace BraleNix.Tests
{
    // BraleNix's global-namespace types, by the assemblies' alias (other families' of the same names are visible too).
    using ControlViewRouter = BraleNixParts::ControlViewRouter;

    /// <summary>
    /// BraleNix's command and control (003) as the device class (009) uses it.
    /// </summary>
    public sealed class CommandControlTests : IUdDbConnectionFactory, IUdFailureLog
    {
        private readonly List<string> log = new List<string>();

        public bool LogOn => false;

        public void Write(string message)
        {
        }

        public System.Data.IDbConnection CreateConnection()
        {
            throw new InvalidOperationException("no database is read before the stop");
        }

        /// <summary>
        /// The command and control view (the panel's command) and the controller the device class
        /// starts the live session with (which builds a view to load the status devices) stop in
        /// the view's form layout: the help provider's settings are read from the form's resources
        /// by hidden keys (ResourceStrings 366783552, 366783501), and the form's .resx is not in the
        /// tree, so the navigator unboxes null. The panel's row and its control definition
        /// (Versions.xml) would come next.
        /// </summary>
        [Fact]
        public void ViewAndControllerStopAtTheFormsHiddenResourceKeys()
        {
            Exception view = Record.Exception(() => new CommandControlView(this, null, this, 7, permission => true, null).Dispose());
            Exception controller = Record.Exception(() => new CommandControlController(this, null, 7, this));

            Assert.IsType<NullReferenceException>(view);
            Assert.Contains("CommandControlView.InitializeComponent", view.StackTrace);
            Assert.IsType<NullReferenceException>(controller);
            Assert.Contains("LoadDeviceStatusList", controller.StackTrace);
        }

        /// <summary>
        /// The view passes the host's view changes to its router: a change for a device and command
        /// with a view reaches that view (the area list, closed here), one with no view is logged
        /// and dropped.
        /// </summary>
        [Fact]
        public void RouterPassesChangesToTheRegisteredViewAndLogsAnUnknownOne()
        {
            var router = new ControlViewRouter(this, null);
            router.Initialize((sender, e) => log.Add(e.Message), null, new[] { new KeyValuePair<short, string>(1, "Area 1") });

            router.HandleViewChanged(null, new EventUdDeviceControlViewChangedParameters(7, (int)ATSDevices.CommandList, 1, ControlViewAction.HiddenView));
            router.HandleViewChanged(null, new EventUdDeviceControlViewChangedParameters(7, (int)ATSDevices.CommandList, 99, ControlViewAction.HiddenView));

            Assert.Equal(new[] { "MessageViewChangedHiddenView", "ViewFactoryNotFoundFormat" }, log);
        }
    }
}
