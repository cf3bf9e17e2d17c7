/*
 * Declares the group operations that implementers provide: adding, updating and deleting groups,
 * looking them up by name, id, permission or user, checking whether a group is assigned, and
 * storing a user's group.
 */
using ConfigurationConfig.Models;
using System.Collections.Generic;
using UdPluginApi.Data;

namespace ConfigurationConfig.Api
{
    /// <summary>
    /// Interface for <see cref="Group"/> management.
    /// </summary>
    public interface IGroupService
    {
        bool Add(Group group);

        bool Delete(int id);

        IEnumerable<Group> Get(string name);

        Group GetById(int? id);

        IEnumerable<Group> GetByPermission(UdPermissionType permissionType, int permissionId);

        Group GetByUserId(int userId);

        bool IsAssigned(int id);

        void StoreUserGroup(User user);

        void Update(Group group);
    }
}
