/*
 * Edits one customer record in a dialog. Every text box writes into a single CustomerData instance
 * as soon as its text changes, and GetCustomer returns that same object. RefreshDisplay copies the
 * model into the controls and rebuilds both lists; the constructor calls it for existing data, and
 * each tag or contact edit calls it again. Contacts and tags added through pickers are skipped
 * when their Id is already present. OK stores the record only after the enabled child controls
 * pass validation.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ConfigurationConfig.Customers;

internal sealed partial class CustomerEditForm : Form
{
  private readonly ConfigurationConfig.Api.ICustomerSitePresenter _customerSitePresenter;
  private readonly bool _isNew;
  private readonly UdPluginApi.Framework.IUdDbConnectionFactory _dbConnectionFactory;
  private readonly UdPluginApi.Utilities.IUdFailureLog _log;
  private readonly INameProvider _helpNamespace;
  /// <summary>
  /// Never null: when the constructor receives null, a new CustomerData is used instead, and every
  /// handler mutates this object.
  /// </summary>
  private readonly CustomerData _customerData;

  internal CustomerEditForm(ConfigurationConfig.Api.ICustomerSitePresenter customerSitePresenter, bool isNew, UdPluginApi.Framework.IUdDbConnectionFactory dbConnectionFactory, UdPluginApi.Utilities.IUdFailureLog log, INameProvider helpNamespace, CustomerData data)
  {
    _customerSitePresenter = customerSitePresenter;
    _isNew = isNew;
    _dbConnectionFactory = dbConnectionFactory;
    _log = log;
    _helpNamespace = helpNamespace;
    _customerData = data ?? new CustomerData();

    InitializeComponent();

    // With no data, RefreshDisplay is not called, so the controls keep their resource values, and
    // the common-users panel is shown and editable only for a new record.
    if (data == null)
    {
      _pnCommonUsers.Visible = isNew;
      _pnCommonUsers.Enabled = isNew;
    }
    else
    {
      // Common users can be edited only when the customer has no devices and its highest used
      // common user index is 0, both read through the connection factory.
      _pnCommonUsers.Enabled = !data.HasDevices(dbConnectionFactory) &&
        data.GetMaxUsedCommonUserIndex(dbConnectionFactory) == 0;
      // Each Text assignment here may raise the matching TextChanged handler, which writes the
      // text back into the same CustomerData.
      RefreshDisplay();
    }
  }

  public CustomerData GetCustomer()
  {
    return _customerData;
  }

  /// <summary>
  /// Each list item's Tag holds its model object, so the delete handlers can remove entries from
  /// the model by reference.
  /// </summary>
  private void RefreshDisplay()
  {
    // The panel is shown only when it is editable or common users are already enabled.
    _pnCommonUsers.Visible = _pnCommonUsers.Enabled || GetCustomer().CommonUsers.Enabled;
    _txtNumber.Text = GetCustomer().Number;
    _txtName.Text = GetCustomer().FullName;
    _txtAddress.Text = GetCustomer().Address;
    _txtZipCode.Text = GetCustomer().ZipCode;
    _txtCity.Text = GetCustomer().City;
    _txtCountry.Text = GetCustomer().Country;
    _txtPhone.Text = GetCustomer().Phone;
    _txtFax.Text = GetCustomer().Fax;
    _txtEmail.Text = GetCustomer().Email;
    _txtNotes.Text = GetCustomer().Notes;
    _lvTags.Items.Clear();
    ListViewItem item = null;
    foreach (TagData tag in GetCustomer().Tags)
    {
      item = new ListViewItem(tag.Tag);
      item.Tag = tag;
      _lvTags.Items.Add(item);
    }
    _lvContactPersons.Items.Clear();
    foreach (ContactPersonData contact in GetCustomer().ContactPersons)
    {
      item = new ListViewItem(contact.ToStringArray());
      item.Tag = contact;
      _lvContactPersons.Items.Add(item);
    }
    // Editor data is assigned only when Duress differs from its default value; otherwise the
    // editor keeps its current state.
    if (GetCustomer().CommonUsers.Duress != default(UdPluginApi.Utilities.CommonUsers.UdCommonUsers.Duress))
      _ucCommonUsersEditor.Data = GetCustomer().CommonUsers;
  }

  /// <summary>
  /// The field handlers write on every change, so edits are already in the model before OK, and
  /// Cancel does not undo them on this object.
  /// </summary>
  private void _txtNumber_TextChanged(object sender, EventArgs e)
  {
    GetCustomer().Number = _txtNumber.Text;
  }

  private void _txtName_TextChanged(object sender, EventArgs e)
  {
    GetCustomer().FullName = _txtName.Text;
  }

  private void _txtAddress_TextChanged(object sender, EventArgs e)
  {
    GetCustomer().Address = _txtAddress.Text;
  }

  private void _txtZipCode_TextChanged(object sender, EventArgs e)
  {
    GetCustomer().ZipCode = _txtZipCode.Text;
  }

  private void _txtCity_TextChanged(object sender, EventArgs e)
  {
    GetCustomer().City = _txtCity.Text;
  }

  private void _txtCountry_TextChanged(object sender, EventArgs e)
  {
    GetCustomer().Country = _txtCountry.Text;
  }

  private void _txtPhone_TextChanged(object sender, EventArgs e)
  {
    GetCustomer().Phone = _txtPhone.Text;
  }

  private void _txtFax_TextChanged(object sender, EventArgs e)
  {
    GetCustomer().Fax = _txtFax.Text;
  }

  private void _txtEmail_TextChanged(object sender, EventArgs e)
  {
    GetCustomer().Email = _txtEmail.Text;
  }

  private void _txtNotes_TextChanged(object sender, EventArgs e)
  {
    GetCustomer().Notes = _txtNotes.Text;
  }


  private void _btnOk_Click(object sender, EventArgs e)
  {
    // Validating runs on enabled children; the name box or the common-users editor can cancel it,
    // which keeps the dialog open and stores nothing.
    if (!ValidateChildren(ValidationConstraints.Enabled))
      return;

    CustomerData.StoreCustomerData(_dbConnectionFactory, _log, GetCustomer());
    DialogResult = DialogResult.OK;
    Close();
  }

  private void _btnCancel_Click(object sender, EventArgs e)
  {
    DialogResult = DialogResult.Cancel;
    Close();
  }

  private void _miAdd_Click(object sender, EventArgs e)
  {
    ContactPersonPickerDialog listForm = new ContactPersonPickerDialog(
      _customerSitePresenter, _dbConnectionFactory,
      ContactPersonData.GetAllContacts(_dbConnectionFactory), null, DisplayMode.ListBox, true);
    listForm.StartPosition = FormStartPosition.CenterParent;
    if (listForm.ShowDialog() == DialogResult.OK)
    {
      // A null selection clears all contacts; otherwise selected contacts are appended unless
      // their Id is already in the list.
      if (listForm.GetSelectedItems() != null)
      {
        foreach (ConfigurationConfig.Api.NameIdPair item in listForm.GetSelectedItems())
        {
          ContactPersonData cp = ContactPersonData.GetContactPerson(_dbConnectionFactory, item.Id);
          // only add contacts if they are not already existing.
          bool existing = false;
          foreach (ContactPersonData target in GetCustomer().ContactPersons)
          {
            if (target.Id == item.Id)
              existing = true;
          }
          if (!existing)
            GetCustomer().ContactPersons.Add(cp);
        }
      }
      else
        GetCustomer().ContactPersons.Clear();
      List<ConfigurationConfig.Api.NameIdPair> allContacts = ContactPersonData.GetAllContacts(_dbConnectionFactory);
      // Drops contacts whose Id is no longer in the full contact list. The loop runs backwards so
      // that RemoveAt does not shift entries not yet checked: with 3 contacts, removing index 1
      // still leaves index 0 to visit.
      for (int i = GetCustomer().ContactPersons.Count - 1; i >= 0; i--)
      {
        if (allContacts.Find(delegate (ConfigurationConfig.Api.NameIdPair datasetItem)
          {
            return (datasetItem.Id == GetCustomer().ContactPersons[i].Id);
          }) == null)
        {
          GetCustomer().ContactPersons.RemoveAt(i);
        }
      }
      ContactPersonData.LoadAllContactDetails(_dbConnectionFactory, GetCustomer().ContactPersons);
      RefreshDisplay();
    }
    else if (listForm.GetModified())
    {
      ContactPersonData.LoadAllContactDetails(_dbConnectionFactory, GetCustomer().ContactPersons);
      RefreshDisplay();
    }
  } 

  private void _miDelete_Click(object sender, EventArgs e)
  {
    if (_lvContactPersons.SelectedItems.Count > 0)
    {
      foreach (ListViewItem item in _lvContactPersons.SelectedItems)
      {
        ContactPersonData data = (ContactPersonData)item.Tag;
        GetCustomer().ContactPersons.Remove(data);
      }
      // The lists are rebuilt only after the loop, so SelectedItems is not altered while it is
      // being enumerated.
      RefreshDisplay();
    }
  }

  private void _miAdd2_Click(object sender, EventArgs e)
  {
    if (_customerSitePresenter.SelectTags(out IEnumerable<TagData> tags))
    {
      foreach (TagData tag in tags)
      {
        bool existing = false;
        foreach (TagData target in GetCustomer().Tags)
        {
          if (target.Id == tag.Id)
            existing = true;
        }
        if (!existing)
          GetCustomer().Tags.Add(tag);
      }
    }

    // Runs even when SelectTags returns false.
    RefreshDisplay();
  }

  private void _miDelete2_Click(object sender, EventArgs e)
  {
    foreach (ListViewItem item in _lvTags.SelectedItems)
    {
      GetCustomer().Tags.Remove((TagData)item.Tag);
    }
    RefreshDisplay();
  }

  private void _txtName_Validating(object sender, System.ComponentModel.CancelEventArgs e)
  {
    // Only exactly empty text fails, so whitespace alone passes; setting an empty error string
    // clears the icon.
    if (string.Empty.Equals(_txtName.Text))
    {
      e.Cancel = true;
      _epName.SetError(_txtName, ConfigurationConfig.Properties.Resources.EmptyName);
    }
    else
      _epName.SetError(_txtName, string.Empty);
  }

  private void CustomerEditForm_Load(object sender, EventArgs e)
  {
    // Resolved when the form loads, not in the constructor.
    _hpMain.HelpNamespace = _helpNamespace.GetName();
  }

  private void _ucCommonUsersEditor_Validating(object sender, System.ComponentModel.CancelEventArgs e)
  {
    bool isValid = _ucCommonUsersEditor.Valid;
    e.Cancel = !isValid;
    // Shares the name box's error provider; a null message clears the editor's icon.
    _epName.SetError(_ucCommonUsersEditor, isValid ? null : ConfigurationConfig.Properties.Resources.ErrorInvalidCommonUserSettings);
  }

  private void _ucCommonUsersEditor_CommonUsersChanged(object sender, EventArgs e)
  {
    // Replaces the model's CommonUsers with the editor's Data each time the editor reports a
    // change.
    GetCustomer().CommonUsers = _ucCommonUsersEditor.Data;
  }
}
