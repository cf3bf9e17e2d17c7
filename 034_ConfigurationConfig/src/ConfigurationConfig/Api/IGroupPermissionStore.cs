using System.Collections.Generic;
using ConfigurationConfig.Models;

namespace ConfigurationConfig.Api
{
    /// <summary>
    /// The permissions of the operator groups.
    /// </summary>
    public interface IGroupPermissionStore
    {
        IEnumerable<GroupPermission> GetGroupPermissions();

        void SaveGroupPermissions(IUserService userService, IEnumerable<GroupPermission> updates);
    }
}
