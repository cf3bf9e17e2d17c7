/// <summary>
/// Device information.
/// </summary>
internal interface IDeviceInfo
{
    /// <summary>
    /// Numeric code of the device, separate from its name and label.
    /// </summary>
    int GetCode();

    string GetName();

    string GetDescription();

    string GetLabel();
}
