/*
 * Describes a connected device as a disposable process that also reports IUdProgressData progress.
 * PrepareCommandParams returns an object array that ExecuteCommand's params argument accepts.
 */
namespace UdPluginApi.Plugin
{
    public interface IUdDevice : System.IDisposable, Utilities.IUdProcess, Data.IUdProgressData
    {
        bool ReadOnly { get; set; }
        IUdDeviceInfo Info { get; }
        UdDeviceState DeviceState { get; }
        void ConnectionStateChanged();
        object[] PrepareCommandParams(int identifier);
        bool ExecuteCommand(int identifier, params object[] args);
        void ExecuteFullUpload();
        void AdjustPanelCode();
        int AdjustCommandIdentifier(int identifier);
    }
}
