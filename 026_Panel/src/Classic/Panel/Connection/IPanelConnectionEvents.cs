/*
 * Declares panel-connection result codes, the callbacks a connection uses to fetch keys,
 * passwords, addressing and validation helpers from its host and to report timeouts and
 * memory-model changes, and the area commands none, arm, forced arm, disarm and status.
 */
using UdPluginApi;
using UdPluginApi.Framework;
using ZalvaRel;
using UdPluginApi.Utilities;
using Classic.Panel.Connection;
using Classic.Panel.Connection.Commands;

namespace Classic.Panel.Connection
{
    /// <summary>
    /// The values are explicit, so a numeric code cast to this enum maps to a named member only for
    /// the listed numbers; 1 or 4, for example, have no name.
    /// </summary>
    public enum ConnectionOpenResult
    {
        OK = 0,
        Code2 = 2,
        Code3 = 3,
        Code5 = 5,
        Code6 = 6,
        Code8 = 8,
        Code9 = 9,
        ConnectionRefused = 10,
        ConnectionOpenError = 11,
        ConnectionNonATSDevice = 12,
        ConnectionUnexpected = 13,
        Unknown = 100
    }
    public interface IPanelConnectionEvents
    {
        IUdConnection GetConnection();
        byte[] GetMasterEncryptionKey();
        string GetConnectionPassword();
        string GetOutgoingPassword();
        int GetPanelAddress(bool extended);
        bool IsMultiDrop();
        void CommunicationTimeout(string message);
        void UpdateMemoryModel(int model);
        string GetFirmwareFromDb();
        IUdAccountValidatorHelper GetAccountCodeValidatorHelper();
        IUdAuthorizationParametersHelper GetAuthorizationHelper();
    }

}

namespace Classic.Panel.Connection.Commands
{
    public enum AreaCommand
    {
        None, Arm, ForcedArm, Disarm, Status
    }
}
