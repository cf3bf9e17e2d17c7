/*
 * Implements IAuthorizationManager with no restrictions. Every IsAuthorized, IsPasswordValid and
 * Login variant succeeds, and every filter returns its input unchanged. Identity properties report
 * no user, no customer, no group and category 0. IsAuthorizationEnabled is false, and Logout does
 * nothing.
 */
using System.Collections.Generic;

using ConfigurationConfig.Api;
using ConfigurationConfig.Customers;

using UdPluginApi.Data;
using ConfigurationConfig.Models;
using ZalvaRel;

internal sealed class AllowAllAuthorizationManager : IAuthorizationManager
{
    public AllowAllAuthorizationManager()
    {
    }

    public bool AllPanelAccess
    {
        get
        {
            return true;
        }
    }

    public bool AllSitesAccess
    {
        get
        {
            return true;
        }
    }

    public UserCustomer Customer
    {
        get
        {
            return null;
        }
    }


    public int? GroupIdentifier
    {
        get
        {
            return null;
        }
    }


    public int Category
    {
        get
        {
            return 0;
        }
    }

    public bool IsAuthorizationEnabled
    {
        get
        {
            return false;
        }
    }


    public int? UserIdentifier
    {
        get
        {
            return null;
        }
    }


    /// <summary>
    /// The one operation that reports failure: no password change is ever done.
    /// </summary>
    public bool ChangePassword(int? userIdentifier, bool force)
    {
        return false;
    }

    public IEnumerable<NameIdPair> FilterCustomerList(IEnumerable<NameIdPair> customers)
    {
        return customers;
    }

    public IEnumerable<int> FilterDeviceList(IEnumerable<int> devices)
    {
        return devices;
    }

    /// <summary>
    /// Returns only the dictionary's keys, ignoring the nullable values paired with them.
    /// </summary>
    public IEnumerable<int> FilterDeviceList(Dictionary<int, int?> devices)
    {
        return devices.Keys;
    }

    public IEnumerable<SiteParenCustomer> FilterSitesList(IEnumerable<SiteParenCustomer> sites)
    {
        return sites;
    }

    public IEnumerable<NameIdPair> FilterSitesList(IEnumerable<NameIdPair> sites)
    {
        return sites;
    }

    /// <summary>
    /// Hash and name are null because no user is logged in here, even after Login reports success.
    /// </summary>
    public string GetUserHash()
    {
        return null;
    }

    public string GetUserName()
    {
        return null;
    }

    public bool IsAuthorized(UdPermissionType udPermissionType, bool copy, int? groupIdentifier)
    {
        return true;
    }

    public bool IsAuthorized(User user, UdPermissionType udPermissionType, int? groupIdentifier)
    {
        return true;
    }

    public bool IsPasswordValid(string password)
    {
        return true;
    }
    public LoginUserResult Login(string userName, string password)
    {
        return LoginUserResult.Success;
    }

    public bool Login(string userName)
    {
        return true;
    }

    public bool Login(string userName, CommonCommandLineArgs commandLineArgs)
    {
        return true;
    }

    public bool LoginByHash(string userName, string hash)
    {
        return true;
    }

    public bool LoginCurrentUser()
    {
        return true;
    }

    public void Logout()
    {
    }
}
