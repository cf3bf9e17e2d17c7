// Joined from ZENBEZA's UserControlProxy (038_Connection/src/UserControlProxy.cs; IXRIREL's 047
// ControlMessageProxy is another version) as BraleNix's user control (IControlUser) on the session's
// PanelControlBase: the phone numbers, PINs, SMS settings and regions of the panel's users. Its
// message and property names stay hidden (ZENBEZA's numbers, through BraleNix's StringTable).
using System;
using System.Collections;
using System.Collections.Generic;

using Ace;

using BraleNix.Utilities;
using UdPluginApi.Controls;

internal sealed class UserControlProxy : PanelControlBase, IControlUser
{
	private UserControlProxy(PanelStatusSync connection, int[] disposale)
		:
		base(connection, disposale, StringTable.GetString(1061058111))
	{
	}

	bool IControlUser.SetSmsControl(int index, bool control)
	{
		var request = this.CreateMessage(StringTable.GetString(1061059717));
		request.SetProperty(StringTable.GetString(1061059834), 0, index);
		request.SetProperty(StringTable.GetString(1061059821), 0, control ? 1 : 0);

		// The second argument sends the request and waits for the reply; the result is true only
		// if the panel acknowledges it.
		return IsSuccessReply(SendMessage(request, true));
	}

	bool IControlUser.SetSmsReporting(int index, int setting)
	{
		var request = this.CreateMessage(StringTable.GetString(1061059804));
		request.SetProperty(StringTable.GetString(1061059834), 0, index);
		request.SetProperty(StringTable.GetString(1061059890), 0, setting);

		return IsSuccessReply(SendMessage(request, true));
	}

	string IControlUser.GetPhoneNumber(int index)
	{
		var request = this.CreateMessage(StringTable.GetString(1061059887));
		request.SetProperty(StringTable.GetString(1061059834), 0, index);

		var response = SendMessage(request, true);

		return (string)response.GetProperty(StringTable.GetString(1061059846), 0, typeof(string));
	}

	bool IControlUser.SetPhoneNumber(int index, string phoneNumber)
	{
		var request = this.CreateMessage(StringTable.GetString(1061059959));
		request.SetProperty(StringTable.GetString(1061059834), 0, index);
		request.SetProperty(StringTable.GetString(1061059846), 0, phoneNumber);

		return IsSuccessReply(SendMessage(request, true));
	}

	bool IControlUser.SetPin(int index, string pinCode)
	{
		var request = this.CreateMessage(StringTable.GetString(1061059950));
		request.SetProperty(StringTable.GetString(1061059834), 0, index);
		request.SetProperty(StringTable.GetString(1061059911), 0, pinCode);

		return IsSuccessReply(SendMessage(request, true));
	}

	KeyValuePair<int, string>[] IControlUser.GetAvailableRegions()
	{
		var graphRegionPresent = this.GetDevicesEnabledState(ATSDevices.RegionDev);
		var availableRegions = new List<KeyValuePair<int, string>>();
		// Bit i of the support bitmap stands for region index i + 1, so index 0 is never offered;
		// that matches GetRegion treating 0 as "no region".
		for (var i = 0; i < graphRegionPresent.Length; ++i)
		{
			if (graphRegionPresent[i])
			{
				var index = i + 1;
				var value = GetDeviceName(ATSDevices.RegionDev, index);
				// Regions the panel marks as supported but gives no name for are left out of the
				// list.
				if (!String.IsNullOrEmpty(value))
				{
					availableRegions.Add(new KeyValuePair<int, string>(index, value));
				}
			}
		}

		return availableRegions.ToArray();
	}

	int? IControlUser.GetRegion(int index)
	{
		var request =
			this.CreateMessage(StringTable.GetString(1061059913));
		request.SetProperty(StringTable.GetString(1061045196), 0, index);
		var response = SendMessage(request, true);

		// Any reply other than the expected message type is rejected, so a refusal or error reply
		// raises an exception instead of being read as a region.
		if (!StringComparer.Ordinal.Equals(StringTable.GetString(1061060015), response.Info.Id))
		{
			throw new InvalidCastException();
		}

		var regionIndex = (int)response.GetProperty(StringTable.GetString(1061054559), 0, typeof(int));
		// Zero means no region is set and is reported as null.
		if (regionIndex == 0)
		{
			return null;
		}

		return regionIndex;
	}

	bool IControlUser.SetRegion(IEnumerable<KeyValuePair<int, int?>> regions)
	{
		// All region writes go into one transaction so they are sent together; an empty input
		// sends nothing.
		var transaction = new MessageBatch(this.GetPanel().PanelConnection, 10, Array.Empty<int>());
		foreach (var device in regions)
		{
			var request =
				this.CreateMessage(StringTable.GetString(1061059997));
			request.SetProperty(StringTable.GetString(1061045196), 0, device.Key);
			request.SetProperty(StringTable.GetString(1061060083), 0, device.Value);
			transaction.Add(request);
		}

		if (transaction.Count > 0)
		{
			transaction.Add(transaction.Add(null, null, null));
		}

		// The result is always true; failures show up only as exceptions from EndProcessing.
		return true;
	}

	internal static IControlUser Create(PanelStatusSync connection, int[] disposale) => new UserControlProxy(connection, disposale);
}
