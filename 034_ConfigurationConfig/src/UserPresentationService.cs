using ConfigurationConfig.Api;
using ConfigurationConfig.Models;
using UdPluginApi.Framework;

/// <summary>
/// Adds, edits and deletes operators through the operator dialog.
/// </summary>
internal sealed class UserPresentationService : IUserPresentationService
{
    private readonly IUdDbConnectionFactory _connectionFactory;
    private readonly IUdEnvironmentInfo _environment;
    private readonly IUserService _userService;
    private readonly IUserCustomerManager _customerManager;
    private readonly IGroupService _groupService;
    private readonly IGroupPermissionStore _groupPermissionStore;

    internal UserPresentationService(IUdDbConnectionFactory connectionFactory, IUdEnvironmentInfo environment, IUserService userService,
                                     IUserCustomerManager customerManager, IGroupService groupService, IGroupPermissionStore groupPermissionStore)
    {
        _connectionFactory = connectionFactory;
        _environment = environment;
        _userService = userService;
        _customerManager = customerManager;
        _groupService = groupService;
        _groupPermissionStore = groupPermissionStore;
    }

    /// <summary>
    /// Returns the id of the stored operator, or null when the dialog is cancelled or storing fails.
    /// </summary>
    int? IUserPresentationService.AddUser(User user, bool isLoggedInOnWebClient, int categorisationSetId)
    {
        if (!ShowDialog(user, isLoggedInOnWebClient, categorisationSetId) || !_userService.Add(user))
        {
            return null;
        }
        return _userService.GetByName(user.Name)?.Id;
    }

    bool IUserPresentationService.EditUser(int? userId, bool isLoggedInOnWebClient, int categorisationSetId, out string name)
    {
        User user = _userService.GetById(userId);
        name = user?.Name;
        if (user == null || !ShowDialog(user, isLoggedInOnWebClient, categorisationSetId) || !_userService.Update(user))
        {
            return false;
        }
        name = user.Name;
        return true;
    }

    bool IUserPresentationService.Delete(int? userId, out string name)
    {
        User user = _userService.GetById(userId);
        name = user?.Name;
        if (user == null || System.Windows.Forms.MessageBox.Show(ConfigurationConfig.Properties.Resources.RemoveItems, ConfigurationConfig.Properties.Resources.WarningTitle,
                System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Question) != System.Windows.Forms.DialogResult.OK)
        {
            return false;
        }
        _userService.Delete(userId);
        return true;
    }

    private bool ShowDialog(User user, bool isLoggedInOnWebClient, int categorisationSetId)
    {
        return UserEditDialog.ShowUserDialog(_connectionFactory, _environment, _userService, _customerManager, _groupService, _groupPermissionStore,
                                             user, isLoggedInOnWebClient, categorisationSetId);
    }
}
