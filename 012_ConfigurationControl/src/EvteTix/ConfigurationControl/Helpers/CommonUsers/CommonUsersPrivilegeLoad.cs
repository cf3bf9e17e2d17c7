// The privilege loading the two privilege lists (CommonUsersLoadAllPrivileges,
// CommonUsersLoadSelectedPrivileges) run, and the group lists of a common user's pin that the
// add commands read: no part holds them, so they are written from their callers on the tables the
// other common-user commands use (PRIV_PRIVILEGE, COMUSER_PRIVILEGE, COMUSER_PRIVILEGE_DOORGROUP,
// COMUSER_USER_USERGROUP, USR_DOORGROUP, USR_USERGROUP).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using EvteTix.Config;
using ZalvaRel.Extensions;

namespace EvteTix.ConfigurationControl.Helpers.CommonUsers
{
    /// <summary>
    /// The privileges collected from the devices, in the order they were read.
    /// </summary>
    internal sealed class CommonUserPrivilegeData : List<CommonUserPrivilege>
    {
    }

    /// <summary>
    /// Numbers the collected privileges from 1.
    /// </summary>
    internal sealed class CommonUserPrivilegesReader
    {
        private readonly CommonUserPrivilegeData data;

        internal CommonUserPrivilegesReader(CommonUserPrivilegeData data, int deviceCount)
        {
            this.data = data;
            DeviceCount = deviceCount;
        }

        internal int DeviceCount { get; }

        internal int PrivilegesCount => data.Count;

        internal CommonUserPrivilege GetPrivilege(int number)
        {
            return data[number - 1];
        }
    }

    internal static class CommonUserPrivilegeLoader
    {
        /// <summary>
        /// A device takes part when privileges are defined for it.
        /// </summary>
        internal static bool IsDeviceConfigured(DbTransactionScope transaction, int deviceIdentifier)
        {
            using (var command = transaction.CreateCommand())
            {
                command.CommandText = "SELECT COUNT(*) FROM PRIV_PRIVILEGE WHERE DEVICE_DATABASE_ID = @DEVICE_DATABASE_ID";
                command.AddParameter("@DEVICE_DATABASE_ID", DbType.Int32).Value = deviceIdentifier;
                return Convert.ToInt32(command.ExecuteScalar()) > 0;
            }
        }

        /// <summary>
        /// The device's privileges; with a user record, only those given to it as a door group or
        /// a user group.
        /// </summary>
        internal static void Load(DbTransactionScope transaction, int deviceIdentifier, int? userRecord, CommonUserPrivilegeData data)
        {
            using (var command = transaction.CreateCommand())
            {
                if (userRecord == null)
                {
                    command.CommandText = "SELECT ID_INDEX, ID_LEVEL FROM PRIV_PRIVILEGE WHERE DEVICE_DATABASE_ID = @DEVICE_DATABASE_ID ORDER BY ID_INDEX";
                }
                else
                {
                    command.CommandText = @"
                        SELECT P.PRIVILEGEINDEX, D.ID_GROUP FROM COMUSER_PRIVILEGE P, COMUSER_PRIVILEGE_DOORGROUP D
                        WHERE P.ID_DEVICE = @DEVICE_DATABASE_ID AND D.ID_COMUSER_PRIVILEGE = P.ID_COMUSER_PRIVILEGE AND D.ID_GROUP = @ID_GROUP
                        UNION ALL
                        SELECT P.PRIVILEGEINDEX, U.ID_USERGROUP FROM COMUSER_PRIVILEGE P, COMUSER_USER_USERGROUP U
                        WHERE P.ID_DEVICE = @DEVICE_DATABASE_ID AND U.ID_COMUSER_PRIVILEGE = P.ID_COMUSER_PRIVILEGE AND U.ID_USERGROUP = @ID_GROUP";
                    command.AddParameter("@ID_GROUP", DbType.Int32).Value = userRecord.Value;
                }

                command.AddParameter("@DEVICE_DATABASE_ID", DbType.Int32).Value = deviceIdentifier;

                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var privilege = new CommonUserPrivilege();
                        int index = Convert.ToInt32(reader.GetValue(0));
                        privilege.SetDeviceIdentifier(deviceIdentifier);
                        privilege.SetPrivilegeIndex(index);
                        privilege.SetPrivilegeIndexDescription(index.ToString());
                        privilege.SetPrivilegeType(CommonUserPrivilege.DoorGroup);
                        privilege.SetPrivilegeTypeDescription(CultureResources.GetString("CommonUserPrivilegeDoorGroup"));
                        data.Add(privilege);
                    }
                }
            }
        }
    }

    public partial class CommonUsersLoadAllPrivileges
    {
        private static CommonUserPrivilegeData LoadCommonUserPrivilegeData()
        {
            return new CommonUserPrivilegeData();
        }

        private static bool IsDeviceConfiguredForPrivilegeLoad(DbTransactionScope transaction, int deviceIdentifier)
        {
            return CommonUserPrivilegeLoader.IsDeviceConfigured(transaction, deviceIdentifier);
        }

        private static void LoadCommonUserPrivileges(DbTransactionScope transaction, int deviceIdentifier, int userIndex, CommonUserPrivilegeData data)
        {
            CommonUserPrivilegeLoader.Load(transaction, deviceIdentifier, null, data);
        }
    }

    public partial class CommonUsersLoadSelectedPrivileges
    {
        private static CommonUserPrivilegeData LoadCommonUserPrivilegeData()
        {
            return new CommonUserPrivilegeData();
        }

        private static bool IsDeviceConfiguredForPrivilegeLoad(DbTransactionScope transaction, int deviceIdentifier)
        {
            return CommonUserPrivilegeLoader.IsDeviceConfigured(transaction, deviceIdentifier);
        }

        /// <summary>
        /// The user's record on the device (UserRecordWriter); a user without one has none.
        /// </summary>
        private static void LoadCommonUserPrivileges(DbTransactionScope transaction, int deviceIdentifier, int userIndex, CommonUserPrivilegeData data)
        {
            int record;
            if (UserRecordWriter.TryGetExistingId(transaction, deviceIdentifier, userIndex, out record))
                CommonUserPrivilegeLoader.Load(transaction, deviceIdentifier, record, data);
        }
    }

    /// <summary>
    /// The door groups a common user's pin is in (USR_DOORGROUP).
    /// </summary>
    internal sealed class DoorGroupIdEnumerator : GroupIdEnumerator
    {
        internal DoorGroupIdEnumerator(int device) : base(device, "SELECT GRUSR_DRS_ID FROM USR_DOORGROUP WHERE USR_PIN = @USR_PIN")
        {
        }
    }

    /// <summary>
    /// The user groups a common user's pin is in (USR_USERGROUP).
    /// </summary>
    internal sealed class UserGroupIdEnumerator : GroupIdEnumerator
    {
        internal UserGroupIdEnumerator(int device) : base(device, "SELECT GRUSR_USR_ID FROM USR_USERGROUP WHERE USR_PIN = @USR_PIN")
        {
        }
    }

    internal abstract class GroupIdEnumerator : IEnumerable<int>
    {
        private readonly string query;

        protected GroupIdEnumerator(int device, string query)
        {
            Device = device;
            this.query = query;
        }

        /// <summary>
        /// The device the callers name (-2: the pin's groups on every device).
        /// </summary>
        internal int Device { get; }

        internal DbTransactionScope Scope { get; set; }

        internal int Pin { get; set; }

        public IEnumerator<int> GetEnumerator()
        {
            using (var command = Scope.CreateCommand())
            {
                command.CommandText = query;
                command.AddParameter("@USR_PIN", DbType.Int32).Value = Pin;

                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                        yield return Convert.ToInt32(reader.GetValue(0));
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
