using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ConfigurationConfig.Api;
using ConfigurationConfig.Customers;
using ConfigurationConfig.Models;

/// <summary>
/// Shows the panel permissions of an operator per site (one row per site, one column per panel
/// permission) and stores the checked ones.
/// </summary>
internal sealed class PermissionsForm : Form
{
    private readonly IUserPermissionStore _userPermissionStore;
    private readonly User _user;
    private readonly List<SiteParenCustomer> _sites;
    private readonly List<Permission> _permissions;
    private readonly List<UserPermission> _stored;
    private readonly DataGridView _grid = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersWidth = 200 };

    internal PermissionsForm(List<NameIdPair> customers, List<SiteParenCustomer> customerSites, IUserCustomerManager userCustomerManager,
                             IGroupService groupService, IUserPermissionStore userPermissionStore, User user, int? groupId)
    {
        _userPermissionStore = userPermissionStore;
        _user = user;
        _sites = customerSites;
        _permissions = PermissionManager.ItemsByGroup(PermissionGroupType.Panel).ToList();
        Text = user.Name;
        Width = 800;
        Height = 500;

        foreach (Permission permission in _permissions)
        {
            _grid.Columns.Add(new DataGridViewCheckBoxColumn { HeaderText = permission.Description });
        }
        _stored = userPermissionStore.GetUserPermissions(user.Id).ToList();
        foreach (SiteParenCustomer site in _sites)
        {
            int row = _grid.Rows.Add();
            _grid.Rows[row].HeaderCell.Value = site.ToString();
            for (int column = 0; column < _permissions.Count; column++)
            {
                _grid.Rows[row].Cells[column].Value = _stored.Any(p => p.SiteIdentifier == site.Id && p.PermissionType == _permissions[column].Type && p.Value == 1);
            }
        }

        Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
        ok.Click += (sender, e) => Save();
        Controls.Add(_grid);
        Controls.Add(ok);
        AcceptButton = ok;
    }

    private void Save()
    {
        List<UserPermission> permissions = new List<UserPermission>();
        for (int row = 0; row < _sites.Count; row++)
        {
            for (int column = 0; column < _permissions.Count; column++)
            {
                permissions.Add(new UserPermission
                {
                    // The stored row of the site and permission is updated rather than added again.
                    Id = _stored.FirstOrDefault(p => p.SiteIdentifier == _sites[row].Id && p.PermissionType == _permissions[column].Type)?.Id ?? 0,
                    UserIdentifier = _user.Id,
                    SiteIdentifier = _sites[row].Id,
                    PermissionType = _permissions[column].Type,
                    Value = true.Equals(_grid.Rows[row].Cells[column].Value) ? 1 : 0
                });
            }
        }
        _userPermissionStore.SaveUserPermissions(permissions, _user.Id);
    }
}
