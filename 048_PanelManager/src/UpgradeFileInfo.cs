// Joined from the EvteTix panel manager (015 UpgradeFileInfo.cs) into the IXRIREL family.
/// <summary>
/// Holds one upgrade: the model and firmware it starts from and the firmware it goes to.
/// </summary>
internal sealed class UpgradeFileInfo
{
    private string _toFirmware;
    private string _fromFirmware;
    private string _fromModel;

    /// <summary>
    /// Values are set once here; the setters are private, so the record does not change after
    /// construction.
    /// </summary>
    internal UpgradeFileInfo(string fromModel, string fromFirmware, string toFirmware)
    {
        SetFirstText(fromModel);
        SetSecondText(fromFirmware);
        SetThirdText(toFirmware);
    }

    internal string GetFirstText()
    {
        return _fromModel;
    }

    private void SetFirstText(string value)
    {
        _fromModel = value;
    }

    internal string GetSecondText()
    {
        return _fromFirmware;
    }

    private void SetSecondText(string value)
    {
        _fromFirmware = value;
    }

    internal string GetThirdText()
    {
        return _toFirmware;
    }

    private void SetThirdText(string value)
    {
        _toFirmware = value;
    }
}
