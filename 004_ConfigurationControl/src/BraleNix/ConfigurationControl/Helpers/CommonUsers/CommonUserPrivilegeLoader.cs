// The privileges the two privilege lists (CommonUsersLoadAllPrivileges/LoadSelectedPrivileges) load, joined from EvteTix
// 012's CommonUserPrivilegeLoader onto BraleNix's tables (051 1.0.sql), as 004's group helpers use them: a panel's door
// and user group privileges are its DevComPrivilegeReaderGroup/DevComPrivilegeGroup rows keyed by privilege index, a
// shared user's groups the rows keyed by its record (DEF_CON ID).
using System;
using System.Data;
using BraleNix.Config;
using ZalvaRel.Extensions;

namespace BraleNix.ConfigurationControl.Helpers.CommonUsers
{
    internal static class CommonUserPrivilegeLoader
    {
        /// <summary>The panel's door group privileges (not its shared users' memberships).</summary>
        private const string PanelDoorGroups =
            "SELECT [ID_DEVCOMPRIVILEGE] FROM [DevComPrivilegeReaderGroup] WHERE [ID_DEVICE] = @ID_DEVICE" +
            " AND [ID_DEVCOMPRIVILEGE] NOT IN (SELECT [ID] FROM [DEF_CON] WHERE [PANEL_ID] = @ID_DEVICE) ORDER BY [ID_DEVCOMPRIVILEGE]";

        /// <summary>The panel's user group privileges (not its shared users' memberships).</summary>
        private const string PanelUserGroups =
            "SELECT [ID_DEVCOMPRIVILEGE] FROM [DevComPrivilegeGroup] WHERE [ID_DEVICE_UD6] = @ID_DEVICE" +
            " AND [ID_DEVCOMPRIVILEGE] NOT IN (SELECT [ID] FROM [DEF_CON] WHERE [PANEL_ID] = @ID_DEVICE) ORDER BY [ID_DEVCOMPRIVILEGE]";

        /// <summary>The panel's door group privileges whose door group the shared user's record holds.</summary>
        private const string RecordDoorGroups =
            "SELECT P.[ID_DEVCOMPRIVILEGE] FROM [DevComPrivilegeReaderGroup] P, [DevComPrivilegeReaderGroup] R" +
            " WHERE P.[ID_DEVICE] = @ID_DEVICE AND P.[ID_DEVCOMPRIVILEGE] <> @ID_RECORD AND R.[ID_DEVCOMPRIVILEGE] = @ID_RECORD AND R.[ID_DOORTIMEGROUP] = P.[ID_DOORTIMEGROUP]" +
            " AND P.[ID_DEVCOMPRIVILEGE] NOT IN (SELECT [ID] FROM [DEF_CON] WHERE [PANEL_ID] = @ID_DEVICE) ORDER BY P.[ID_DEVCOMPRIVILEGE]";

        /// <summary>The panel's user group privileges whose user group the shared user's record holds.</summary>
        private const string RecordUserGroups =
            "SELECT P.[ID_DEVCOMPRIVILEGE] FROM [DevComPrivilegeGroup] P, [DevComPrivilegeGroup] R" +
            " WHERE P.[ID_DEVICE_UD6] = @ID_DEVICE AND P.[ID_DEVCOMPRIVILEGE] <> @ID_RECORD AND R.[ID_DEVCOMPRIVILEGE] = @ID_RECORD AND R.[ID_PRIV_USER] = P.[ID_PRIV_USER]" +
            " AND P.[ID_DEVCOMPRIVILEGE] NOT IN (SELECT [ID] FROM [DEF_CON] WHERE [PANEL_ID] = @ID_DEVICE) ORDER BY P.[ID_DEVCOMPRIVILEGE]";

        /// <summary>
        /// A panel takes part when door or user group privileges are defined for it.
        /// </summary>
        internal static bool IsDeviceConfigured(DbSession session, int deviceIdentifier)
        {
            using (var command = session.CreateCommand())
            {
                command.CommandText =
                    "SELECT (SELECT COUNT(*) FROM [DevComPrivilegeReaderGroup] WHERE [ID_DEVICE] = @ID_DEVICE AND [ID_DEVCOMPRIVILEGE] NOT IN (SELECT [ID] FROM [DEF_CON] WHERE [PANEL_ID] = @ID_DEVICE))" +
                    " + (SELECT COUNT(*) FROM [DevComPrivilegeGroup] WHERE [ID_DEVICE_UD6] = @ID_DEVICE AND [ID_DEVCOMPRIVILEGE] NOT IN (SELECT [ID] FROM [DEF_CON] WHERE [PANEL_ID] = @ID_DEVICE))";
                command.AddParameter("@ID_DEVICE", DbType.Int32).Value = deviceIdentifier;
                return Convert.ToInt32(command.ExecuteScalar()) > 0;
            }
        }

        /// <summary>
        /// The panel's door and user group privileges; with a shared user's record, only those it holds.
        /// </summary>
        internal static void Load(DbSession session, int deviceIdentifier, int? userRecord, CommonUserPrivilegeData data)
        {
            Load(session, deviceIdentifier, userRecord, userRecord == null ? PanelDoorGroups : RecordDoorGroups, CommonUserPrivilege.DoorGroup, "CommonUserPrivilegeDoorGroup", data);
            Load(session, deviceIdentifier, userRecord, userRecord == null ? PanelUserGroups : RecordUserGroups, CommonUserPrivilege.UserGroup, "CommonUserPrivilegeUserGroup", data);
        }

        private static void Load(DbSession session, int deviceIdentifier, int? userRecord, string query, int privilegeType, string typeName, CommonUserPrivilegeData data)
        {
            using (var command = session.CreateCommand())
            {
                command.CommandText = query;
                command.AddParameter("@ID_DEVICE", DbType.Int32).Value = deviceIdentifier;
                if (userRecord != null)
                {
                    command.AddParameter("@ID_RECORD", DbType.Int32).Value = userRecord.Value;
                }

                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var privilege = new CommonUserPrivilege();
                        int index = Convert.ToInt32(reader.GetValue(0));
                        privilege.SetDeviceIdentifier(deviceIdentifier);
                        privilege.SetPrivilegeIndex(index);
                        privilege.SetPrivilegeIndexDescription(index.ToString());
                        privilege.SetPrivilegeType(privilegeType);
                        privilege.SetPrivilegeTypeDescription(CultureResources.GetString(typeName));
                        data.Add(privilege);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The privileges collected from the panels, in the order they were read.
    /// </summary>
    internal sealed class CommonUserPrivilegeData : System.Collections.Generic.List<CommonUserPrivilege>
    {
    }
}
