/*
 * Supplies the configuration view for panel devices. GetView returns the device's content control
 * and CloseView releases the device's resources; both throw on a null device or one that is not a
 * PanelDevice.
 */
using System;
using System.Collections.Generic;
using UdPluginApi.Data;
using UdPluginApi.Plugin;

internal sealed class GuiProvider
			: IUdGuiProvider
{
	IEnumerable<UdGuiType> IUdGuiProvider.GetSupportedGuiTypes()
	{
		yield return UdGuiType.Configuration;
	}

	object IUdGuiProvider.GetView(IUdDevice device, UdGuiType guiType)
	{
		if (device == null)
		{
			throw new ArgumentNullException();
		}

		if (!(device is PanelDevice panelDevice))
		{
			throw new ArgumentException();
		}

		switch (guiType)
		{
			// Main is refused with InvalidOperationException; other unlisted types are refused
			// with NotSupportedException.
			case UdGuiType.Main:

				throw new InvalidOperationException();

			case UdGuiType.Configuration:

				return panelDevice.GetContentControl();

			default:

				throw new NotSupportedException();
		}
	}

	void IUdGuiProvider.CloseView(IUdDevice device)
	{
		if (device == null)
		{
			throw new ArgumentNullException();
		}

		if (!(device is PanelDevice panelDevice))
		{
			throw new ArgumentException();
		}

		panelDevice.ReleaseResources();
	}
}
