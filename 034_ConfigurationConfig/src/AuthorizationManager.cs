/*
 * Checks what the logged-in operator may see and do, and runs the password, hash and
 * Windows-account logins that decide who that operator is. Every query reads the current
 * UserSession held in _cachedState. Only a successful login replaces it with a session for the
 * matched user, and Logout replaces it with an empty one. The filter methods narrow lists of
 * customers, sites and devices by that session's category tree membership and its allowed site
 * identifiers. The password dialog and the login dialog get delegates back into UpdateUser, Login
 * and HasAnyUsers. Those delegates check credentials against the user service and record each
 * attempt through LoginAttemptTracker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ConfigurationConfig.Api;
using ConfigurationConfig.Categories;
using ConfigurationConfig.Customers;
using ConfigurationConfig.Models;
using RalroLin.Api;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using ZalvaRel;
using Properties = ConfigurationConfig.Properties;

/// <summary>
///   A wrapper for the authorization manager
/// </summary>
sealed partial class AuthorizationManager : IAuthorizationManager
{
    #region Fields

    /// <summary>
    ///  The database connection.
    /// </summary>
    private readonly IUdDbConnectionFactory _connectionFactory;

    /// <summary>
    ///  Environment settings.
    /// </summary>
    private readonly IUdEnvironmentInfo _environmentInfo;

    /// <summary>
    ///  Log for failures
    /// </summary>
    private readonly IUdFailureLog _failureLog;

    /// <summary>
    ///  Locations of the settings files.
    /// </summary>
    private readonly ISettingsLocations _settingsLocations;

    /// <summary>
    ///  The user management interface.
    /// </summary>
    private readonly IUserService _userService;

    /// <summary>
    ///  The manager of the customers bound to users.
    /// </summary>
    private readonly IUserCustomerManager _userCustomerManager;

    /// <summary>
    ///  Cached authorization state.
    /// </summary>
    private UserSession _cachedState;
    #endregion

    #region Constructor

    /// <summary>
    ///   Standard constructor.
    /// </summary>
    /// <param name="connectionFactory">The database connectionFactory.</param>
    /// <param name="environmentInfo">Environment settings.</param>
    /// <param name="failureLog">The failure log to use.</param>
    /// <param name="settingsLocations">Information about standard file locations.</param>
    /// <param name="userService">User service for the system.</param>
    /// <param name="userCustomerManager">Manager of the customers bound to users.</param>
    internal AuthorizationManager(IUdDbConnectionFactory connectionFactory, IUdEnvironmentInfo environmentInfo, IUdFailureLog failureLog,
                                ISettingsLocations settingsLocations, IUserService userService, IUserCustomerManager userCustomerManager)
    {
        _connectionFactory = connectionFactory;
        _environmentInfo = environmentInfo;
        _failureLog = failureLog;
        _settingsLocations = settingsLocations;
        _userService = userService;
        _userCustomerManager = userCustomerManager;

        // Starts with a session for no user (null), so the properties and filters can be read
        // before any login has happened.
        _cachedState = new UserSession(_environmentInfo, userCustomerManager, null);
    }
    #endregion

    #region IAuthorizationManager Members

    /// <summary>
    ///  Gets a value indicating whether all panel access was granted.
    /// </summary>
    public bool AllPanelAccess => !IsAuthorizationEnabled || _cachedState.HasAllPanelAccess();

    /// <summary>
    ///   Gets a value indicating whether all site access was granted.  Panel access does not
    ///   imply site access.
    /// </summary>
    public bool AllSitesAccess => _cachedState.HasAllSitesAccess();

    /// <summary>
    ///  Return the customer bound to the current user.
    /// </summary>
    public UserCustomer Customer => _cachedState.GetCustomer();

    /// <summary>
    ///  Group identifier.
    /// </summary>
    public int? GroupIdentifier => !IsAuthorizationEnabled ? null : _cachedState.GetGroupIdentifier();

    /// <summary>
    ///   User category of 0.
    /// </summary>
    public int Category => !IsAuthorizationEnabled ? 0 : _cachedState.GetCategory();

    /// <summary>
    ///   Gets a value indicating whether authorization is enabled.
    /// </summary>
    public bool IsAuthorizationEnabled => true;

    /// <summary>
    ///  Gets the user identifier
    /// </summary>
    public int? UserIdentifier => !IsAuthorizationEnabled ? null : _cachedState.GetUserIdentifier();

    /// <summary>
    ///  Prompt for a new password.
    /// </summary>
    /// <param name="userIdentifier">Unique identifier of the user.</param>
    /// <param name="requestPassword">
    /// A value indicating whether the user must specify both old and new passwords.
    /// </param>
    /// <returns>True when the user changes the password, otherwise false.</returns>
    public bool ChangePassword(int? userIdentifier, bool requestPassword)
    {
        // The dialog does not change the password itself; it calls back into UpdateUser through
        // the LookupHandler delegate. Only a dialog result of OK counts as a changed password.
        return PasswordChangeDialog.ShowChangePasswordDialog(_environmentInfo, _failureLog, _userService, new LookupHandler(UpdateUser), userIdentifier, requestPassword)
            == DialogResult.OK;
    }

    /// <summary>
    ///   Utility method to filter a list of Customers and Sites using the current user permission.
    /// </summary>
    /// <param name="customers">Customer List.</param>
    /// <returns>A list of Customers and Sites that the current user is allowed to access.</returns>
    public IEnumerable<NameIdPair> FilterCustomerList(IEnumerable<NameIdPair> customers)
    {
        // Reads the field once, so every check in this call uses the same session even if a login
        // or Logout replaces _cachedState meanwhile.
        var cachedState = _cachedState;

        //  Check the cached state.
        if (!IsAuthorizationEnabled || cachedState.HasAllPanelAccess())
        {
            // A null list means "all customers", so the full list is loaded from the database and
            // returned unfiltered.
            return customers ?? CustomerData.GetAllCustomers(_connectionFactory);
        }

        //  Check for a failure to get customer data.
        if (cachedState.GetCustomer() == null || cachedState.GetCustomer().Details == null) {
            // If the session has no customer, or the customer has no details, nothing can be
            // matched, so the result is empty rather than null.
            return new List<NameIdPair>();
        }

        var userCustomerId = cachedState.GetCustomer().Details.Id;
        // Keeps only entries whose Id equals the user's customer id. For example, with customer
        // Details.Id 7 and input ids 3, 7 and 9, the result holds only the entry with id 7.
        return (customers ?? CustomerData.GetAllCustomers(_connectionFactory)).Where(x => x.Id == userCustomerId).ToList();
    }

    /// <summary>
    ///  Utility method to filter a list of Devices using the current user permission.
    /// </summary>
    /// <param name="devices">Device List.</param>
    /// <returns>A list of Devices that the current user is allowed to access.</returns>
    public IEnumerable<int> FilterDeviceList(IEnumerable<int> devices)
    {
        var cachedState = _cachedState;
        if (!IsAuthorizationEnabled || devices == null || !devices.Any()) {
            // A null or empty input is returned as it is, so callers may get null back.
            return devices;
        }

        ICategoryTree categoryService = new CategoryService(_connectionFactory, null);
        var categoryLinks = categoryService.GetAllNodes();
        var allDevices = devices.Where(x => categoryService.Contains(cachedState.GetCategory(), categoryLinks[x]));

        //  Check the cached state.
        if (cachedState.HasAllPanelAccess()) {
            return allDevices;
        }

        // Maps each remaining device to its site through SiteData. Devices whose site is missing
        // or has no Id are skipped, and the rest are kept only if their site is in the allowed
        // set.
        var allowedSites = cachedState.GetAllowedSiteIdentifiers(false);
        var filteredPanels = new List<int>();
        var panelSites = SiteData.ReadPanelSiteList(_connectionFactory, allDevices);
        foreach (var panel in panelSites)
        {
            var siteId = panel.Value?.Id;
            if (!siteId.HasValue) {
                continue;
            }

            if (allowedSites.Contains(siteId.Value)) {
                filteredPanels.Add(panel.Key);
            }
        }

        return filteredPanels;
    }

    /// <summary>
    ///  Utility method to filter a list of Devices using the current user permission.
    /// </summary>
    /// <param name="devices">Device List.</param>
    /// <returns>A list of Devices that the current user is allowed to access.</returns>
    public IEnumerable<int> FilterDeviceList(Dictionary<int, int?> devices)
    {
        //  Check the cached state.
        var cachedState = _cachedState;
        // Unlike the list overload, full panel access alone does not skip filtering here.
        // Filtering is skipped only when the user also has category 0, and a null dictionary
        // yields null.
        if (!IsAuthorizationEnabled || (cachedState.HasAllPanelAccess() && cachedState.GetCategory() == 0) || devices == null) {
            return devices?.Keys;
        }

        ICategoryTree categoryTree = new CategoryService(_connectionFactory, null);
        var categoryLinks = categoryTree.GetAllNodes();
        var allowedSites = cachedState.GetAllowedSiteIdentifiers(false);
        var panelList = new List<int>();
        // Each entry maps a device id to its site id. For example, with {10: 5, 11: null, 12: 8},
        // allowed sites {5}, and every device inside the user's category, only 10 is returned.
        // Entry 11 has no site and entry 12's site is not allowed.
        foreach (var entry in devices)
        {
            if (!categoryTree.Contains(cachedState.GetCategory(), categoryLinks[entry.Key])) {
                continue;
            }

            var siteId = entry.Value;
            if (siteId.HasValue && allowedSites.Contains(siteId.Value)) {
                panelList.Add(entry.Key);
            }
        }

        return panelList;
    }

    /// <summary>
    ///  Utility method to filter a list of SiteParentCustomers using the current user permission.
    /// </summary>
    /// <param name="sites">SiteParentCustomer List.</param>
    /// <returns>A list of SiteParentCustomers that the current user is allowed to access.</returns>
    public IEnumerable<SiteParenCustomer> FilterSitesList(IEnumerable<SiteParenCustomer> sites)
    {
        var cachedState = _cachedState;
        if (!IsAuthorizationEnabled || cachedState.HasAllPanelAccess()) {
            return sites;
        }

        // This overload asks for allowed sites with the flag set to true, while the NameIdPair
        // overload passes false. The two can therefore filter the same site ids differently.
        var allowedSites = cachedState.GetAllowedSiteIdentifiers(true);
        // ToList materialises the filtered list now, so later session changes do not alter the
        // returned list.
        return sites.Where(x => allowedSites.Contains(x.Id)).ToList();
    }

    /// <summary>
    ///  Utility method to filter a list of Sites using the current user permission.
    /// </summary>
    /// <param name="sites">Site List.</param>
    /// <returns>A list of Sites that the current user is allowed to access.</returns>
    public IEnumerable<NameIdPair> FilterSitesList(IEnumerable<NameIdPair> sites)
    {
        var cachedState = _cachedState;
        if (!IsAuthorizationEnabled || cachedState.HasAllPanelAccess()) {
            return sites;
        }

        var allowedSites = cachedState.GetAllowedSiteIdentifiers(false);
        return sites.Where(x => allowedSites.Contains(x.Id)).ToList();
    }

    /// <summary>
    ///  Get the hash value for the user.
    /// </summary>
    /// <returns>The current user's hash value, or an empty string if no user is handled or authorization is not enabled</returns>
    public string GetUserHash()
    {
        return !IsAuthorizationEnabled ? string.Empty : _cachedState.GetHash();
    }

    /// <summary>
    ///  Get the name of the currently logged in user. 
    /// </summary>
    /// <returns>The current users name.</returns>
    public string GetUserName() {
        // Unlike the other accessors, this does not check IsAuthorizationEnabled; with no user
        // logged in it returns whatever the empty session reports.
        return _cachedState.GetUserName();
    }

    /// <summary>
    ///  Check if the user is authorized for the given access level.
    /// </summary>
    /// <param name="accessLevel">The required access level.</param>
    /// <param name="showErrorDialog">True to indicate the error dialog will be shown, otherwise false.</param>
    /// <param name="identifier">Site identifier to check.  May be null.</param>
    /// <returns>True when the user can do the action, otherwise false.</returns>
    public bool IsAuthorized(UdPermissionType accessLevel, bool showErrorDialog, int? identifier) {
        if (!IsAuthorizationEnabled) {
            return true;
        }

        // The session answers from its permissions keyed by the pair (permission type, site
        // identifier). A null identifier is a distinct key, not a wildcard.
        var isAllowed = _cachedState.IsAllowed(new KeyValuePair<UdPermissionType, int?>(accessLevel, identifier));
        if (!isAllowed && showErrorDialog)
        {
            // The denial message box is shown only when the check fails and the caller asked for
            // it; the result is returned either way.
            MessageBox.Show(PermissionMessages.GetAccessDeniedMessage(accessLevel), Properties.Resources.AccessDeniedText,
                            MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }

        return isAllowed;
    }

    /// <summary>
    ///  Check if the user is authorized for the given access answers.
    /// </summary>
    /// <param name="user">The user object.</param>
    /// <param name="accessLevel">The required access level.</param>
    /// <param name="identifier">Site identifier to check.  May be null.</param>
    /// <returns>True when the user can do the action, otherwise false.</returns>
    public bool IsAuthorized(User user, UdPermissionType accessLevel, int? identifier)
    {
        if (!IsAuthorizationEnabled) {
            return true;
        }

        // This checks the given user, not the logged-in session. The static overload settles null,
        // global-admin and expired users first, and only undecided users fall through to the
        // permission rules.
        return IsAuthorized(_environmentInfo, user, out var result) ? result : IsUserAuthorized(user, accessLevel, identifier);
    }

    /// <summary>
    ///  Check if the user has been authorized for access.
    /// </summary>
    /// <param name="environmentInfo">Environment settings.</param>
    /// <param name="user">User to check.</param>
    /// <param name="result">The result if a decision was made.</param>
    /// <returns>True when the result has been decided, otherwise false.</returns>
    private static bool IsAuthorized(IUdEnvironmentInfo environmentInfo, User user, out bool result)
    {
        if (user == null)
        {
            result = false;
            return true;
        }

        if (user.IsGlobalAdmin)
        {
            result = true;
            return true;
        }

        if (user.IsExpired(environmentInfo))
        {
            result = false;
            return true;
        }

        result = false;
        return false;
    }

    /// <summary>
    ///  Check if the user is authorized for the given access answers.
    /// </summary>
    /// <param name="user">The user object.</param>
    /// <param name="accessLevel">The required access level.</param>
    /// <param name="identifier">Site identifier to check.  May be null.</param>
    /// <returns>True when the user can do the action, otherwise false.</returns>
    private static bool IsUserAuthorized(User user, UdPermissionType accessLevel, int? identifier)
    {
        // The permission's group type decides which rule applies. Global and None permissions, or
        // any permission for a user with full panel access, depend only on the user's group
        // permissions.
        var requiredGroupType = PermissionManager.GetGroupType(accessLevel);

        if (user.AllPanelAccess || requiredGroupType == PermissionGroupType.Global || requiredGroupType == PermissionGroupType.None) {
            return user.UserGroupPermissions.Contains(accessLevel);
        }

        if (requiredGroupType == PermissionGroupType.Panel)
        {
            // For panel-level permissions, EditOperatorsAccess grants everything. Without it, a
            // site identifier is required.
            if (user.EditOperatorsAccess) {
                return true;
            }

            if (!identifier.HasValue) {
                return false;
            }

            // A user without a customer granted all sites needs a permission row for exactly this
            // site. For example, rows for sites 4 and 6 allow identifier 6 but not 5.
            if (user.Customer == null || !user.Customer.AllSites || user.Customer.Details == null) {
                return user.UserPermissions.Any(x => x.SiteIdentifier == identifier);
            }

            // A customer with all sites grants access through any permission row for that
            // customer's id; the site identifier itself is not compared here.
            return user.UserPermissions.Any(x => x.CustomerIdentifier == user.Customer.Details.Id);
        }

        return false;
    }

    /// <summary>
    ///  Checks whether the password is valid.
    /// </summary>
    /// <param name="password">The password to check.</param>
    /// <returns> True if the password is valid, otherwise false.</returns>
    public bool IsPasswordValid(string password) {
        return AuthorizationParameters.IsPasswordValid(password);
    }

    /// <summary>
    ///   Prompt for authorization.
    /// </summary>
    /// <param name="caption">Caption of the login dialog.</param>
    /// <returns>True when the password is valid, otherwise false.</returns>
    public bool Login(string caption) {
        if (!IsAuthorizationEnabled) {
            return true;
        }

        // Binds the dialog to the Login(userName, password) overload and to HasAnyUsers. The
        // dialog refuses to open when no users match, and only a successful credential check
        // closes it with OK.
        return LoginForm.ShowLoginDialog(_failureLog, _settingsLocations, new LoginHandler(Login), new ConfirmHandler(HasAnyUsers), caption) == DialogResult.OK;
    }

    /// <summary>
    ///  Get a value indicating whether there are users defined.
    /// </summary>
    /// <returns>True when there are users defined, otherwise false.</returns>
    public bool HasAnyUsers()
    {
        // Counts as "any users" any entry the user service returns for this filter: Category 0,
        // Enabled false and AllPanelAccess true.
        var userFilter = new UserFilter()
        {
            Category = 0,
            Enabled = false,
            AllPanelAccess = true
        };
        return _userService.GetUserList(userFilter).Any();
    }

    /// <summary>
    ///  Login the user.
    /// </summary>
    /// <param name="userName">User name for the account.</param>
    /// <param name="password">Password for the account.</param>
    /// <returns>Result of the test.</returns>
    public LoginUserResult Login(string userName, string password) {
        if (string.IsNullOrWhiteSpace(userName)) {
            return LoginUserResult.InvalidUsername;
        }

        var user = _userService.GetByName(userName);
        if (user == null)
        {
            // For an unknown name, a non-empty password yields InvalidUsername. An empty password
            // yields InvalidPassword instead.
            return !string.IsNullOrEmpty(password)
                       ? LoginUserResult.InvalidUsername
                       : LoginUserResult.InvalidPassword;
        }

        // An empty password for a known user is treated as a failed attempt. The tracker's answer
        // decides between InvalidPassword and UserLocked.
        if (string.IsNullOrEmpty(password)) {
            return new LoginAttemptTracker(_connectionFactory, user).AreAllFailuresAllowed()
                       ? LoginUserResult.InvalidPassword
                       : LoginUserResult.UserLocked;
        }

        // Expiry is checked before the password, so an expired account reports UserAccountExpired
        // whether or not the password is right.
        if (user.IsExpired(_environmentInfo)) {
            return LoginUserResult.UserAccountExpired;
        }

        if (!PasswordHash.ValidatePassword(password, user.Hash)) {
            return new LoginAttemptTracker(_connectionFactory, user).AreAllFailuresAllowed()
                       ? LoginUserResult.InvalidPassword
                       : LoginUserResult.UserLocked;
        }

        // A correct password still fails as UserLocked if the tracker refuses to record the
        // success. The session is replaced only after every check has passed.
        if (!new LoginAttemptTracker(_connectionFactory, user).LoginSuccessful()) {
            return LoginUserResult.UserLocked;
        }

        _cachedState = new UserSession(_environmentInfo, _userCustomerManager, user);
        return LoginUserResult.Success;
    }

    /// <summary>
    ///  Login the user.
    /// </summary>
    /// <param name="userName">User name for the account.</param>
    /// <param name="args">Command line arguments.</param>
    /// <returns>Result of the test.</returns>
    public bool Login(string userName, CommonCommandLineArgs args) {
        var isLoggedIn = false;
        if (args != null && args.Enabled) {
            // Tries the hash credentials from the command line first when they are enabled. The
            // interactive dialog is the fallback, and userName is passed to it as its caption.
            isLoggedIn = LoginByHash(args.User, args.Hash);
        }

        if (!isLoggedIn) {
            isLoggedIn = Login(userName);
        }

        return isLoggedIn;
    }

    /// <summary>
    ///  Login by hash.
    /// </summary>
    /// <param name="userName">Name of the user logging in.</param>
    /// <param name="hash">Hash of the user's password.</param>
    /// <returns>True if the user is validated, otherwise false.</returns>
    public bool LoginByHash(string userName, string hash)
    {
        if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(hash)) {
            return false;
        }

        var user = _userService.GetByName(userName);
        if (user != null)
        {
            // The && short-circuits, so a login success is recorded with the tracker only when the
            // hash matches.
            var result = PasswordHash.ValidateHash(hash, user.Hash) && new LoginAttemptTracker(_connectionFactory, user).LoginSuccessful();
            if (result) {
                _cachedState = new UserSession(_environmentInfo, _userCustomerManager, user);
            }
            return result;
        }
        return false;
    }

    /// <summary>
    ///  Login by a Windows user.
    /// </summary>
    /// <returns>True if the user is validated, otherwise false.</returns>
    public bool LoginCurrentUser()
    {
        // The lookup name is the Windows domain and account joined by a backslash, for example
        // CORP and jdoe give "CORP\jdoe".
        var domain = Environment.UserDomainName;
        var user = Environment.UserName;

        if (string.IsNullOrEmpty(domain) || string.IsNullOrEmpty(user)) {
            return false;
        }


        var operatorUser = _userService.GetByName(domain + @"\" + user);
        // The session is replaced even when no user matches. An unmatched Windows account
        // therefore ends any earlier login and leaves an empty session.
        _cachedState = new UserSession(_environmentInfo, _userCustomerManager, operatorUser);
        return operatorUser != null;
    }

    /// <summary>
    ///  Logout the current user.
    /// </summary>
    public void Logout() {
        // Same empty state as at construction: a session for no user.
        _cachedState = new UserSession(_environmentInfo, _userCustomerManager, null);
    }

    /// <summary>
    ///  Change the account's password.
    /// </summary>
    /// <param name="accountIdentifier">Account to change the password of.</param>
    /// <param name="oldPassword">Old password for the account.</param>
    /// <param name="newPassword">New password for the account.</param>
    /// <returns>Status of the password change request.</returns>
    private ActionOutcome UpdateUser(int? accountIdentifier, string oldPassword, string newPassword) {
        var operatorUser = _userService.GetById(accountIdentifier);
        if (operatorUser == null) {
            return ActionOutcome.UserDoesNotExist;
        }

        // When the account being changed is the logged-in user, the session is rebuilt from the
        // freshly loaded record first. The old-password check below then uses the stored hash.
        if (_cachedState.GetUserIdentifier() == operatorUser.Id) {
            _cachedState = new UserSession(_environmentInfo, _userCustomerManager, operatorUser);
        }

        // The old password is checked against the hash held by the current session, not against
        // the hash of the account being changed.
        if (!PasswordHash.ValidatePassword(oldPassword, _cachedState.GetHash())) {
            return ActionOutcome.UnauthorizedOldPassword;
        }

        // The new hash is set on the in-memory user before saving. If the update fails,
        // SystemError is returned and the session is left unchanged.
        operatorUser.Hash = PasswordHash.Hash(newPassword);
        if (_userService.Update(operatorUser)) {
            if (operatorUser.Id == _cachedState.GetUserIdentifier()) {
                // Keeps the session's hash in step with the stored one, so later hash checks in
                // this session use the new password.
                _cachedState.Update(operatorUser.Hash);
            }
        } else {
            return ActionOutcome.SystemError;
        }

        return ActionOutcome.ChangeSuccessful;
    }
    #endregion

    #region UserSession

    /// <summary>
    ///  Authorization state of the logged in user.
    /// </summary>
    private sealed partial class UserSession
    {
        /// <summary>
        ///  The manager of the customers bound to users.
        /// </summary>
        private readonly IUserCustomerManager _userCustomerManager;

        /// <summary>
        ///  Environment settings.
        /// </summary>
        private readonly IUdEnvironmentInfo _environmentInfo;

        /// <summary>
        ///  The logged in user, or null.
        /// </summary>
        private readonly User _user;

        /// <summary>
        ///  Permissions of the user by permission type and identifier.
        /// </summary>
        private IDictionary<KeyValuePair<UdPermissionType, int?>, bool> _permissions;

        /// <summary>
        ///  Standard constructor.
        /// </summary>
        /// <param name="environmentInfo">Environment settings.</param>
        /// <param name="userCustomerManager">Manager of the customers bound to users.</param>
        /// <param name="user">The logged in user, or null.</param>
        internal UserSession(IUdEnvironmentInfo environmentInfo, IUserCustomerManager userCustomerManager, User user)
        {
            _environmentInfo = environmentInfo;
            _userCustomerManager = userCustomerManager;
            _user = user;
            // Permissions are computed once per session by LoadPermissions for this user, who may
            // be null. A change to the user's rights takes effect only in a new session.
            _permissions = LoadPermissions(environmentInfo, user);
        }
    }
    #endregion
}
