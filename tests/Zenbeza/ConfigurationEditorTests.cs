using System;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using Xunit;

namespace Tests.Zenbeza
{
    /// <summary>
    /// The ZENBEZA device's view, as GUIClient's PanelExplorer asks the plug-in for it (IUdGuiProvider.GetView): the
    /// plug-in class's GuiProvider gives its device the configuration editor, 036's ConfigPresenter over
    /// DeviceConfigService (which binds the calendar opener, ContextMenuActions, to the tree's calendar nodes) and
    /// DeviceConfigurator.
    /// </summary>
    public sealed class ConfigurationEditorTests
    {
        private sealed class Device : IUdContext, IUdContextInfo, IUdFailureLog, IUdContextAuthorization, IUdDeviceExists, IUdEnvironmentInfo
        {
            private readonly IServiceProvider plugin;

            internal Device() => plugin = new ZENBEZA.Plugin.ZENBEZAPanelPlugin(this);

            public int DeviceIdentifier => 7;
            public string GetDeviceDescription(bool full) => "device";
            public bool LogOn => false;
            public void Write(string message) { }
            public bool IsAuthorized(UdPermissionType permissionType) => true;
            public bool Test(int deviceIdentifier) => true;
            public bool IsStandalone => true;
            public bool IsMultiuser => false;
            public string SettingsLocation => System.IO.Path.GetTempPath();
            public DateTime GetCurrentTime() => DateTime.Now;
            public bool IsClient => true;
            public bool IsScheduler => false;
            public bool IsService => false;
            public object GetService(Type serviceType) => serviceType.IsInstanceOfType(this) ? this : plugin?.GetService(serviceType);
        }

        /// <summary>
        /// The editor's device hooks take the panel's card format from the type maker, which stops at its hidden
        /// XPath (070 XmlConfigLoader, StringTable -649232767) before the service reads the panel.
        /// </summary>
        [Fact]
        public void TheDevicesViewIsItsConfigurationEditorWhichStopsAtTheTypeMaker()
        {
            var device = new Device();
            IUdDeviceEvents instance = ((IUdActivator)device.GetService(typeof(IUdActivator))).CreateInstance(device);
            var views = (IUdGuiProvider)device.GetService(typeof(IUdGuiProvider));
            var error = Assert.Throws<System.Xml.XPath.XPathException>(() => views.GetView((IUdDevice)instance, UdGuiType.Gui));
            Assert.Contains("DeviceConfigurator..ctor", error.StackTrace);
            Assert.Contains("ZENBEZA.ConfigurationControl.ConfigPresenter..ctor", error.StackTrace);
        }
    }
}
