/*
 * Manages common users across device contexts. ListCustomProperties, Edit and LoadPrivileges take
 * a dictionary of contexts keyed by int plus a user index. AssignInstance, DetachInstance and
 * UpdatePrivilege take a single context instead, and Edit returns an IUdTransaction.
 */
using System;
using System.Collections.Generic;
using UdPluginApi.Data;
using UdPluginApi.Framework;

namespace UdPluginApi.Utilities.CommonUsers
{
    public interface IUdCommonUsers
    {
        /// <summary>
        /// insertUser takes the same int key and user data that the users dictionary stores, so
        /// dictionary entries can be passed straight to it.
        /// </summary>
        void AssignInstance(
            IUdContext context, bool force, IDictionary<int, IUdCommonUserData> users, 
            Action<int, IUdCommonUserData> insertUser);

        void DetachInstance(IUdContext context);

        IEnumerable<IUdCommonUserProperty> ListCustomProperties(
            IDictionary<int, IUdContext> commonUserDevices, int userIndex);

        IUdTransaction Edit(
            IDictionary<int, IUdContext> commonUserDevices, int userIndex, IUdCommonUserData userData);

        IEnumerable<IUdCommonUserPrivilege> LoadPrivileges(IDictionary<int, IUdContext> commonUserDevices, int userIndex, bool all);

        void UpdatePrivilege(
            IUdContext context, int userIndex, int privilegeType, int privilegeIndex, 
            IUdCommonUserData userData);
    }
}
