using System;

/// <summary>
/// The rest of UdDeviceExporter: the export layouts and the type ids of each layout, in the order
/// IDeviceTypeMap declares them (the ids themselves are hidden strings).
/// </summary>
internal sealed partial class UdDeviceExporter
{
	internal enum ExportLayout
	{
		Standard = 1,
		Extended = 2
	}

	private sealed partial class StandardGuidMap
	{
		public Guid GetGatewayTypeId()
		{
			return typeId1;
		}

		public Guid GetPanelTypeId()
		{
			return typeId2;
		}

		public Guid GetDefaultInputTypeId()
		{
			return typeId3;
		}

		public Guid GetPrimaryInputTypeId()
		{
			return typeId4;
		}

		public Guid GetAlternateInputTypeId()
		{
			return typeId5;
		}

		public Guid GetZoneTypeId()
		{
			return typeId6;
		}

		public Guid GetDetectorClassId()
		{
			return typeId7;
		}

		public Guid GetKeypadTypeId()
		{
			return typeId8;
		}

		public Guid GetKeyboardTypeId()
		{
			return typeId9;
		}

		public Guid GetIdentityReaderTypeId()
		{
			return typeId10;
		}

		public Guid GetSwitchTypeId()
		{
			return typeId11;
		}

		public Guid GetLiftTypeId()
		{
			return typeId12;
		}

		public Guid GetOutputRelayTypeId()
		{
			return Guid.Empty;
		}

		public Guid GetChannelTypeId()
		{
			return Guid.Empty;
		}

		public Guid GetLiftDoorTypeId()
		{
			return Guid.Empty;
		}

		public bool ShouldUseSubNumbers()
		{
			return false;
		}

		public bool IncludesAddress()
		{
			return false;
		}
	}

	private sealed partial class ExtendedGuidMap
	{
		public Guid GetGatewayTypeId()
		{
			return typeId1;
		}

		public Guid GetPanelTypeId()
		{
			return typeId2;
		}

		public Guid GetDefaultInputTypeId()
		{
			return typeId3;
		}

		public Guid GetPrimaryInputTypeId()
		{
			return typeId4;
		}

		public Guid GetAlternateInputTypeId()
		{
			return typeId5;
		}

		public Guid GetZoneTypeId()
		{
			return typeId6;
		}

		public Guid GetDetectorClassId()
		{
			return typeId7;
		}

		public Guid GetKeypadTypeId()
		{
			return typeId8;
		}

		public Guid GetKeyboardTypeId()
		{
			return typeId9;
		}

		public Guid GetIdentityReaderTypeId()
		{
			return typeId10;
		}

		public Guid GetSwitchTypeId()
		{
			return typeId11;
		}

		public Guid GetLiftTypeId()
		{
			return typeId12;
		}

		public Guid GetOutputRelayTypeId()
		{
			return typeId13;
		}

		public Guid GetChannelTypeId()
		{
			return typeId14;
		}

		public Guid GetLiftDoorTypeId()
		{
			return typeId15;
		}

		public bool ShouldUseSubNumbers()
		{
			return true;
		}

		public bool IncludesAddress()
		{
			return true;
		}
	}

	private sealed partial class ItemNumber
	{
		/// <summary>
		/// True when the entry has a button of this number.
		/// </summary>
		internal bool Matches(DeviceEntry entry)
		{
			return entry.HasButton(Number);
		}
	}

	private sealed partial class DeviceEntry
	{
		internal void AddButton(int button)
		{
			buttonMask |= 1 << (button - 1);
		}

		internal bool HasButton(int button)
		{
			return button >= 1 && button <= 16 && (buttonMask & (1 << (button - 1))) != 0;
		}

		internal bool HasButtons()
		{
			return buttonMask != 0;
		}
	}
}
