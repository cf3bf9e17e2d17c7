// Joined from ZENBEZA 040 (CommonUsers.cs) into BraleNix's plug-in: the same operations run 004's common-user helpers
// (BraleNix.ConfigurationControl.Helpers.CommonUsers); the plug-in class builds it with its provider, from which the
// type maker of the custom properties is resolved.
using System;
using System.Collections.Generic;
using BraleNix.ConfigurationControl.Helpers.CommonUsers;
using BraleNix.Utilities;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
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
    private readonly IServiceProvider provider;

    internal CommonUsers(IServiceProvider provider)
    {
        this.provider = provider;
    }

    void IUdCommonUsers.AssignInstance(IUdContext context, bool force, IDictionary<int, IUdCommonUserData> users, Action<int, IUdCommonUserData> insertUser)
    {
        new CommonUserAssign(GetDeviceIdentifier(context), context.Resolve<IUdDbConnectionFactory>(), context.Resolve<IUdCommonUsersSettings>(),
            context.Resolve<IUdPocketCipher>(), provider.Resolve<TypeMaker>(), force, users, insertUser).Execute();
    }

    void IUdCommonUsers.DetachInstance(IUdContext context)
    {
        new CommonUserDetach(GetDeviceIdentifier(context), context.Resolve<IUdDbConnectionFactory>()).Execute();
    }

    IEnumerable<IUdCommonUserProperty> IUdCommonUsers.ListCustomProperties(IDictionary<int, IUdContext> commonUserDevices, int userIndex)
    {
        return CommonUserProperty.List(userIndex, provider.Resolve<TypeMaker>());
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
            case CommonUserPrivilege.DoorGroup:
                if (userData == null)
                    new CommonUserRemoveDoorGroup(deviceIdentifier, dbConnectionFactory, userIndex, privilegeIndex).Execute();
                else
                    new CommonUserAddDoorGroup(deviceIdentifier, dbConnectionFactory, context.Resolve<IUdPocketCipher>(), userIndex, userData, privilegeIndex).Execute();
                break;
            case CommonUserPrivilege.UserGroup:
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
