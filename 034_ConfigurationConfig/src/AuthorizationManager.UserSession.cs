using System.Collections.Generic;
using System.Linq;
using ConfigurationConfig.Models;
using UdPluginApi.Data;
using UdPluginApi.Framework;

sealed partial class AuthorizationManager
{
    private sealed partial class UserSession
    {
        /// <summary>
        /// Decisions are cached per permission and identifier for the session's lifetime; a new
        /// session starts empty.
        /// </summary>
        private static IDictionary<KeyValuePair<UdPermissionType, int?>, bool> LoadPermissions(IUdEnvironmentInfo environmentInfo, User user)
        {
            return new Dictionary<KeyValuePair<UdPermissionType, int?>, bool>();
        }

        internal bool HasAllPanelAccess() => _user != null && _user.AllPanelAccess;

        internal bool HasAllSitesAccess() => _user != null && (_user.AllPanelAccess || (_user.Customer != null && _user.Customer.AllSites));

        internal UserCustomer GetCustomer() => _user?.Customer;

        internal int? GetGroupIdentifier() => _user?.UserGroup?.GroupId;

        internal int GetCategory() => _user?.Category ?? 0;

        internal int? GetUserIdentifier() => _user?.Id;

        internal string GetHash() => _user?.Hash;

        internal string GetUserName() => _user?.Name;

        /// <summary>
        /// The sites the operator may see; reloaded through the customer manager when asked.
        /// </summary>
        internal ICollection<int> GetAllowedSiteIdentifiers(bool reload)
        {
            if (_user == null)
            {
                return new List<int>();
            }
            return (reload ? _userCustomerManager.GetUserSiteIds(_user) : _user.Sites) ?? new List<int>();
        }

        internal bool IsAllowed(KeyValuePair<UdPermissionType, int?> permission)
        {
            lock (_permissions)
            {
                if (!_permissions.TryGetValue(permission, out bool allowed))
                {
                    allowed = IsAuthorized(_environmentInfo, _user, out bool decided) ? decided : IsUserAuthorized(_user, permission.Key, permission.Value);
                    _permissions[permission] = allowed;
                }
                return allowed;
            }
        }

        internal void Update(string hash)
        {
            _user.Hash = hash;
        }
    }
}
