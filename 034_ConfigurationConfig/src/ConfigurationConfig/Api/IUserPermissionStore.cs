using System.Collections.Generic;
using ConfigurationConfig.Models;

namespace ConfigurationConfig.Api
{
    /// <summary>
    /// The panel and site permissions of operators.
    /// </summary>
    public interface IUserPermissionStore
    {
        void ClearUserPermissions(int userId);

        IEnumerable<UserPermission> GetUserPermissions(int userId);

        void SaveUserPermissions(IEnumerable<UserPermission> permissions, int userId);
    }
}
