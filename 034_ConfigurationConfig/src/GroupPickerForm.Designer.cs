using ConfigurationConfig.Api;
using ConfigurationConfig.Models;
using System.Linq;
using System.Windows.Forms;

internal sealed partial class GroupPickerForm
{
    private readonly IGroupService _groupService;
    private ListView _List;

    private GroupPickerForm(IGroupService groupService)
    {
        _groupService = groupService;
        InitializeComponent();
        LoadGroups();
    }

    /// <summary>
    /// Lists the operator groups, with adding, editing and deleting.
    /// </summary>
    internal static void OpenGroupForm(IUserService userService, IGroupService groupService, IGroupPermissionStore groupPermissionStore, bool login, int? userId)
    {
        using (GroupPickerForm form = new GroupPickerForm(groupService))
        {
            form.ShowDialog();
        }
    }

    private void InitializeComponent()
    {
        _List = new ListView { Dock = DockStyle.Fill, View = View.List, FullRowSelect = true };
        FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 35 };
        Button add = new Button { Text = "+", AutoSize = true };
        Button edit = new Button { Text = "...", AutoSize = true };
        Button delete = new Button { Text = "-", AutoSize = true };
        Button close = new Button { Text = "OK", AutoSize = true, DialogResult = DialogResult.OK };
        add.Click += (sender, e) => AddGroup();
        edit.Click += (sender, e) => EditGroups();
        delete.Click += (sender, e) => DeleteGroups();
        buttons.Controls.AddRange(new Control[] { add, edit, delete, close });
        Controls.Add(_List);
        Controls.Add(buttons);
        AcceptButton = close;
        Width = 350;
        Height = 400;
    }

    private void LoadGroups()
    {
        _List.Items.Clear();
        foreach (Group group in _groupService.Get(string.Empty))
        {
            _List.Items.Add(new ListViewItem(group.Name) { Tag = group });
        }
    }

    private void AddGroup()
    {
        Group group = new Group();
        if (GroupEditForm.ShowGroupDialog(ref group))
        {
            _groupService.Add(group);
            LoadGroups();
        }
    }

    private void EditGroups()
    {
        foreach (Group selected in GetSelectedGroups().ToList())
        {
            Group group = selected;
            if (GroupEditForm.ShowGroupDialog(ref group))
            {
                _groupService.Update(group);
            }
        }
        LoadGroups();
    }

    /// <summary>
    /// Groups still assigned to operators are kept.
    /// </summary>
    private void DeleteGroups()
    {
        foreach (Group group in GetSelectedGroups().ToList())
        {
            if (!_groupService.IsAssigned(group.GroupId))
            {
                _groupService.Delete(group.GroupId);
            }
        }
        LoadGroups();
    }
}
