/// <summary>
/// Panel data sent with the power control command (command 2): the validity, length, key index,
/// header, body, footer and checksum the receiver reads by position.
/// </summary>
internal interface IPanelData
{
    byte[] ReadHeader();

    byte[] ReadBody();

    byte[] ReadFooter();

    int GetLength();

    int GetVersion();

    int GetKeyIndex();

    int GetChecksum();

    bool IsValid();

    bool IsEnabled();
}

/// <summary>
/// Panel data of the hardware model (command 4): the plain panel data plus status, mode and option
/// bytes and the visibility flag.
/// </summary>
internal interface IExtendedPanelData : IPanelData
{
    byte GetStatusByte();

    byte GetModeByte();

    byte GetOptionByte();

    bool IsLocked();

    bool IsVisible();
}
