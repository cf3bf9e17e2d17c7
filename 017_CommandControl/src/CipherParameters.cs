/// <summary>
/// Answers every member of both panel-data interfaces with a constant and keeps no state, so each
/// call gives the same result. Header and body are new zero-filled 16-byte arrays and the footer is
/// a fixed three-byte array. Length and version are 1, the key index, checksum and all extended
/// bytes are zero, and every flag is false except enabled.
/// </summary>
sealed class CipherParameters : IExtendedPanelData, IPanelData
{
	byte[] IPanelData.ReadHeader()
	{
		return new byte[16];
	}

	byte[] IPanelData.ReadBody()
	{
		return new byte[16];
	}

	int IPanelData.GetLength()
	{
		return 1;
	}

	bool IPanelData.IsValid()
	{
		return false;
	}

	byte[] IPanelData.ReadFooter()
	{
		return new byte[] { 85, 84, 67 };
	}

	int IPanelData.GetVersion()
	{
		return 1;
	}

	bool IPanelData.IsEnabled()
	{
		return true;
	}

	int IPanelData.GetKeyIndex()
	{
		return 0;
	}

	int IPanelData.GetChecksum()
	{
		return 0;
	}

	byte IExtendedPanelData.GetOptionByte()
	{
		return 0;
	}

	byte IExtendedPanelData.GetStatusByte()
	{
		return 0;
	}

	byte IExtendedPanelData.GetModeByte()
	{
		return 0;
	}

	bool IExtendedPanelData.IsLocked()
	{
		return false;
	}

	bool IExtendedPanelData.IsVisible()
	{
		return false;
	}
}
