/*
 * Supplies the plugin's host UI: it advertises only the device-manager view and gets it from the
 * DevicePlugin instance, which also disposes its views on close. A null device throws
 * ArgumentNullException, and any device that is not a DevicePlugin throws ArgumentException.
 */
using System.Collections.Generic;

using UdPluginApi.Data;
using UdPluginApi.Plugin;


namespace BraleNixPlugin
{
    //
    // 产生设备的视图
    //
	internal sealed class GuiProvider : IUdGuiProvider
	{
		System.Collections.Generic.IEnumerable<UdGuiType> IUdGuiProvider.GetSupportedGuiTypes()
		{
			yield return UdGuiType.DeviceManager;
		}

		object IUdGuiProvider.GetView(IUdDevice device, UdGuiType guiType)
		{
			if (device == null)
			{
				throw new System.ArgumentNullException();
			}
			DevicePlugin plugin = device as DevicePlugin;
			if (plugin == null)
			{
				throw new System.ArgumentException();
			}
			// Control is refused outright; every other type besides DeviceManager throws
			// NotImplementedException.
			switch (guiType)
			{
			case UdGuiType.Control:
				throw new System.InvalidOperationException();
			case UdGuiType.DeviceManager:
				return plugin.GetHostControl();
			default:
				throw new System.NotImplementedException();
			}
		}

		void IUdGuiProvider.CloseView(IUdDevice device)
		{
			if (device == null)
			{
				throw new System.ArgumentNullException();
			}
			DevicePlugin plugin = device as DevicePlugin;
			if (plugin == null)
			{
				throw new System.ArgumentException();
			}
			// Closing goes through the same plugin instance that served the view.
			plugin.DisposeViews();
		}
	}
}
