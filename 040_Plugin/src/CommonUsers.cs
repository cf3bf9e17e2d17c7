// Joined from EvteTix's plug-in (010 CommonUsers.cs) into ZENBEZA's: the same operations run 036's common-user
// helpers (ZENBEZA.ConfigurationControl.Helpers.CommonUsers), whose constructors take the same arguments.
using System;
using UdPluginApi.Framework.Context;
using System.Collections.Generic;
using ZENBEZA.ConfigurationControl.Helpers.CommonUsers;
using ZENBEZA.Utilities;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using UdPluginApi.Utilities.CommonUsers;
using ZalvaRel.Configuration;
using ZalvaRel.IoC;

/// <summary>
/// Users shared between panels: each operation runs the configuration editor's common-user helper
/// of that name.
/// </summary>
internal sealed class CommonUsers : IUdCommonUsers
{
    // The privilege types the privilege loaders (CommonUsersLoad*Privileges) hand out.
    private const int UserGroupPrivilege = 1;
    private const int DoorGroupPrivilege = 2;

    private readonly TypeMaker typeMaker;

    internal CommonUsers(TypeMaker typeMaker)
    {
        this.typeMaker = typeMaker;
    }

    void IUdCommonUsers.AssignInstance(IUdContext context, bool force, IDictionary<int, IUdCommonUserData> users, Action<int, IUdCommonUserData> insertUser)
    {
        new CommonUserAssign(GetDeviceIdentifier(context), context.Resolve<IUdDbConnectionFactory>(), context.Resolve<IUdCommonUsersSettings>(),
            context.Resolve<IUdPocketCipher>(), typeMaker, force, users, insertUser).Execute();
    }

    void IUdCommonUsers.DetachInstance(IUdContext context)
    {
        new CommonUserDetach(GetDeviceIdentifier(context), context.Resolve<IUdDbConnectionFactory>()).Execute();
    }

    IEnumerable<IUdCommonUserProperty> IUdCommonUsers.ListCustomProperties(IDictionary<int, IUdContext> commonUserDevices, int userIndex)
    {
        return CommonUserProperty.List(userIndex, typeMaker);
    }

    /// <summary>
    /// Without user data the user is deleted from every device; otherwise it is written to all of them.
    /// </summary>
    IUdTransaction IUdCommonUsers.Edit(IDictionary<int, IUdContext> commonUserDevices, int userIndex, IUdCommonUserData userData)
    {
        return userData == null
            ? new CommonUserDelete(commonUserDevices, userIndex).Execute()
            : new CommonUserUpdate(commonUserDevices, userIndex, userData).Execute();
    }

    IEnumerable<IUdCommonUserPrivilege> IUdCommonUsers.LoadPrivileges(IDictionary<int, IUdContext> commonUserDevices, int userIndex, bool all)
    {
        return all
            ? new CommonUsersLoadAllPrivileges(commonUserDevices, userIndex).Execute()
            : new CommonUsersLoadSelectedPrivileges(commonUserDevices, userIndex).Execute();
    }

    /// <summary>
    /// Adds the door or user group privilege to the user, or removes it when there is no user data.
    /// </summary>
    void IUdCommonUsers.UpdatePrivilege(IUdContext context, int userIndex, int privilegeType, int privilegeIndex, IUdCommonUserData userData)
    {
        var deviceIdentifier = GetDeviceIdentifier(context);
        var dbConnectionFactory = context.Resolve<IUdDbConnectionFactory>();
        switch (privilegeType)
        {
            case DoorGroupPrivilege:
                if (userData == null)
                    new CommonUserRemoveDoorGroup(deviceIdentifier, dbConnectionFactory, userIndex, privilegeIndex).Execute();
                else
                    new CommonUserAddDoorGroup(deviceIdentifier, dbConnectionFactory, context.Resolve<IUdPocketCipher>(), userIndex, userData, privilegeIndex).Execute();
                break;
            case UserGroupPrivilege:
                if (userData == null)
                    new CommonUserRemoveUserGroup(deviceIdentifier, dbConnectionFactory, userIndex, privilegeIndex).Execute();
                else
                    new CommonUserAddUserGroup(deviceIdentifier, dbConnectionFactory, context.Resolve<IUdPocketCipher>(), userIndex, userData, privilegeIndex).Execute();
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(privilegeType));
        }
    }

    private static int GetDeviceIdentifier(IUdContext context)
    {
        return context.Resolve<IUdContextInfo>().DeviceIdentifier;
    }
}
