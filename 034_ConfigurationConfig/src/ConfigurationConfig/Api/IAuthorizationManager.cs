using System.Collections.Generic;
using ConfigurationConfig.Customers;
using ConfigurationConfig.Models;
using UdPluginApi.Data;
using ZalvaRel;

namespace ConfigurationConfig.Api
{
    /// <summary>
    /// Login of the operator and the checks of what the logged in operator may do.
    /// </summary>
    public interface IAuthorizationManager
    {
        bool AllPanelAccess { get; }

        bool AllSitesAccess { get; }

        UserCustomer Customer { get; }

        int? GroupIdentifier { get; }

        int Category { get; }

        bool IsAuthorizationEnabled { get; }

        int? UserIdentifier { get; }

        bool ChangePassword(int? userIdentifier, bool requestPassword);

        IEnumerable<NameIdPair> FilterCustomerList(IEnumerable<NameIdPair> customers);

        IEnumerable<int> FilterDeviceList(IEnumerable<int> devices);

        IEnumerable<int> FilterDeviceList(Dictionary<int, int?> devices);

        IEnumerable<SiteParenCustomer> FilterSitesList(IEnumerable<SiteParenCustomer> sites);

        IEnumerable<NameIdPair> FilterSitesList(IEnumerable<NameIdPair> sites);

        string GetUserHash();

        string GetUserName();

        bool IsAuthorized(UdPermissionType accessLevel, bool showErrorDialog = false, int? identifier = null);

        bool IsAuthorized(User user, UdPermissionType accessLevel, int? identifier);

        bool IsPasswordValid(string password);

        LoginUserResult Login(string userName, string password);

        bool Login(string caption);

        bool Login(string userName, CommonCommandLineArgs commandLineArgs);

        bool LoginByHash(string userName, string hash);

        bool LoginCurrentUser();

        void Logout();
    }
}
