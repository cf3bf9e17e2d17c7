// The common-user helpers' SQL (Helpers/CommonUsers: CommonUserAssign, Detach, Delete, RemoveDoorGroup), written from the
// parameters they bind and ZENBEZA's tables (059 Scripts/1.0.sql): t_property links a panel (c_object_id) and user
// number (c_property_id) to the shared user record (x_id), the securitymodule_* tables hold its door and user groups,
// CDH_UCOM_PRIVILEGE/DEVICE its access levels, tZENBEZA_USER the panels' users and tZENBEZA_COMMONUSERS each panel's
// shared range. The statements whose callers bind no panel address the user number alone, as the callers bind them;
// the user flags the callers bind (activation, ua, unlock) have columns only hidden names name, so no statement writes them.
namespace ZENBEZA.ConfigurationControl.Helpers.Sql
{
    internal static class ChgSQLDBQuery
    {
        /// <summary>The panel's shared range start, read back, then cleared (CommonUserDetach).</summary>
        internal const string ClearUserNumberLimit =
            "SELECT [MinUserNo] FROM [tZENBEZA_COMMONUSERS] WHERE [ID_DEVICE] = @deviceIdentifier;" +
            " UPDATE [tZENBEZA_COMMONUSERS] SET [MinUserNo] = NULL WHERE [ID_DEVICE] = @deviceIdentifier";

        /// <summary>The panel's shared users (from minimumUserNumber, chunkSize of them) lose their groups and records and stop being shared (CommonUserDetach).</summary>
        internal const string DeletePinPrivileges =
            "DELETE FROM [securitymodule_commonuserdoorgroup_user] WHERE [user_id] IN (SELECT [x_id] FROM [t_property] WHERE [c_object_id] = @deviceIdentifier AND [c_property_id] >= @minimumUserNumber AND [c_property_id] < @minimumUserNumber + @chunkSize);" +
            " DELETE FROM [securitymodule_commonusergroup_user] WHERE [user_id] IN (SELECT [x_id] FROM [t_property] WHERE [c_object_id] = @deviceIdentifier AND [c_property_id] >= @minimumUserNumber AND [c_property_id] < @minimumUserNumber + @chunkSize);" +
            " DELETE FROM [t_property] WHERE [c_object_id] = @deviceIdentifier AND [c_property_id] >= @minimumUserNumber AND [c_property_id] < @minimumUserNumber + @chunkSize;" +
            " UPDATE [tZENBEZA_USER] SET [CAppID] = NULL WHERE [ID_DEVICE] = @deviceIdentifier AND [ResID] >= @minimumUserNumber AND [ResID] < @minimumUserNumber + @chunkSize";

        /// <summary>The panel's PIN length grows to the shared one (CommonUserAssign, forced).</summary>
        internal const string UpdatePinUserPinTable1 =
            "UPDATE [tZENBEZA_COMMONUSERS] SET [PinLength] = @pinBinaryLength WHERE [ID_DEVICE] = @deviceIdentifier";

        /// <summary>The panel's users and their encrypted PINs (CommonUserAssign, forced).</summary>
        internal const string UpdatePinUserPinTable2 =
            "SELECT [ResID] AS [UserIndex], [CDuress] AS [PinBinary] FROM [tZENBEZA_USER] WHERE [ID_DEVICE] = @deviceIdentifier";

        /// <summary>A user's lengthened PIN (CommonUserAssign, forced).</summary>
        internal const string UpdatePinUserPinTable3 =
            "UPDATE [tZENBEZA_USER] SET [CDuress] = @pinBinary WHERE [ResID] = @userIndex";

        /// <summary>The panel's duress mode follows the shared setting (CommonUserAssign, forced).</summary>
        internal const string UpdatePinUserDataTable =
            "UPDATE [tZENBEZA_COMMONUSERS] SET [DuressLevel] = @level WHERE [ID_DEVICE] = @deviceIdentifier";

        /// <summary>The panel's shared users from the lowest shared number, with the shared user each is (CommonUserAssign).</summary>
        internal const string SelectUpdateableUsers =
            "SELECT [ResID] AS [UserIndex], [CAppID] AS [PocketIndex] FROM [tZENBEZA_USER] WHERE [ID_DEVICE] = @deviceIdentifier AND [ResID] >= @lowestUserIndex AND [CAppID] IS NOT NULL";

        /// <summary>Users ({0}: @userIndexN) that are no longer shared (CommonUserAssign).</summary>
        internal const string UpdatePinUserCommonUsersTable3 =
            "UPDATE [tZENBEZA_USER] SET [CAppID] = NULL WHERE [ResID] IN ({0})";

        /// <summary>Users ({0}: @userIndexN) read for the shared list, in the columns CommonUserRecord.LoadFromReader reads (CommonUserAssign).</summary>
        internal const string UpdateUserCommonUsersTable2 =
            "SELECT [ResID], [CAppID], [CLogin], [CFirstName], [CLanguage], [CMidName], [CLastName], [CAddr1], [CAddr2], [CTitle], [CIssueCode], [UDField], [IDName], [CGender], [CDuress], [CWinAcct], [CSerialDataOutput], [IDSerOutputSettings] FROM [tZENBEZA_USER] WHERE [ResID] IN ({0})";

        /// <summary>The panel's shared user records below the lowest shared number (CommonUserAssign).</summary>
        internal const string DeleteCommonUserRecords =
            "DELETE FROM [t_property] WHERE [c_object_id] = @deviceIdentifier AND [c_property_id] < @lowPocketIndex";

        /// <summary>Users ({0}: @userIndexN) whose PIN the shared user now holds (CommonUserAssign).</summary>
        internal const string UpdateUserPinTable =
            "UPDATE [tZENBEZA_USER] SET [CDuress] = NULL WHERE [ResID] IN ({0})";

        /// <summary>A user's data and encrypted PIN from the shared user (CommonUserAssign).</summary>
        internal const string UpdatePinUserPinTable =
            "UPDATE [tZENBEZA_USER] SET [CLogin] = @userGroup, [CFirstName] = @doorGroup, [CLanguage] = @keypadGroup, [CMidName] = @evacGroup," +
            " [CLastName] = @stGroup, [CAddr1] = @liftGroup, [CAddr2] = @stSchedule, [CTitle] = @stScheduleData, [CIssueCode] = @stPeriod," +
            " [UDField] = @apGroup, [IDName] = @phGroup, [CGender] = @pnValidity, [CDuress] = @pinBinary, [CWinAcct] = @uaGroupLong," +
            " [CSerialDataOutput] = @baseUserIndex, [IDSerOutputSettings] = @ngUserIndex WHERE [ResID] = @userIndex";

        /// <summary>The number of door and user groups the shared user record still has (CommonUserRemoveDoorGroup/RemoveUserGroup).</summary>
        internal const string CheckPinExistence =
            "SELECT (SELECT COUNT(1) FROM [securitymodule_commonuserdoorgroup_user] WHERE [user_id] = @pocketUserIndex)" +
            " + (SELECT COUNT(1) FROM [securitymodule_commonusergroup_user] WHERE [user_id] = @pocketUserIndex)";

        /// <summary>The door group configured at the privilege index on the panel (CommonUserRemoveDoorGroup).</summary>
        internal const string SelectUserGroup =
            "SELECT [id] AS [Result] FROM [securitymodule_commonuserdoorgroup_port] WHERE [port_index] = @deviceIdentifier AND [config_index] = @privilegeIndex";

        /// <summary>The shared user record leaves the door group (CommonUserRemoveDoorGroup).</summary>
        internal const string DeletePinPrivilege =
            "DELETE FROM [securitymodule_commonuserdoorgroup_user] WHERE [user_id] = @userIndex AND [privilege_id] = @userGroup";

        /// <summary>The shared user record itself (CommonUserDelete.DeleteCommonUserRecord).</summary>
        internal const string DeletePinPrivileges1 =
            "DELETE FROM [t_property] WHERE [x_id] = @userIndex";

        /// <summary>The shared user's access levels, door and user groups on the panels ({0}: @deviceIdentifierN) (CommonUserDelete).</summary>
        internal const string DeletePinPrivileges2 =
            "DELETE FROM [CDH_UCOM_PRIVILEGE] WHERE [ID_USER_COMMON] = @userIndex AND [TACCESSLEVEL] IN (SELECT [TACCESSLEVEL] FROM [DEVICE] WHERE [ID_DEVICE] IN ({0}));" +
            " DELETE FROM [securitymodule_commonuserdoorgroup_user] WHERE [user_id] IN (SELECT [x_id] FROM [t_property] WHERE [c_object_id] IN ({0}) AND [c_property_id] = @userIndex);" +
            " DELETE FROM [securitymodule_commonusergroup_user] WHERE [user_id] IN (SELECT [x_id] FROM [t_property] WHERE [c_object_id] IN ({0}) AND [c_property_id] = @userIndex)";
    }
}
