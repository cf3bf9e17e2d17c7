/// <summary>
/// Two small contracts: a device state that can be queried and reset, and something that can be
/// refreshed.
/// </summary>
internal interface IDeviceState
{
    bool IsReady();
    object GetState();
    void Reset();
}

internal interface IRefreshable
{
    void Refresh();
}
