/*
 * Runs a selection dialog over contact persons stored in the database. Opening a selected item
 * edits that contact in ContactPersonForm, OnEdit opens the same form with no contact, and removal
 * deletes every selected contact. After each accepted change the whole contact list is reloaded
 * through ContactPersonData and the base list is repopulated, so the view shows the database state
 * rather than local edits.
 */
using ConfigurationConfig.Api;
using ConfigurationConfig.Customers;
using ConfigurationConfig.Properties;
using System.Collections.Generic;
using System.ComponentModel;
using UdPluginApi.Framework;

internal sealed class ContactPersonPickerDialog : SelectionDialogBase
{
    private readonly ICustomerSitePresenter _view;
    private readonly IUdDbConnectionFactory _dbConnectionFactory;
    private IContainer components;

    internal ContactPersonPickerDialog(
        ICustomerSitePresenter view,
        IUdDbConnectionFactory dbConnectionFactory,
        List<NameIdPair> selectedCustomers,
        int? selectedCompanyId,
        DisplayMode displayMode,
        bool enableSelector)
        : base(
              selectedCustomers,
              selectedCompanyId,
              displayMode,
              enableSelector)
    {
        _view = view;
        _dbConnectionFactory = dbConnectionFactory;

        InitializeComponent();
        // Runs after InitializeComponent, so this resource title replaces the caption set there.
        Text = Resources.ContactPersonLookUp;
    }

    protected override void CallBackDelegate()
    {
        // Nothing happens when the selection is null or empty; below, only the first selected item
        // is opened.
        if (GetSelectedItems() == null)
        {
            return;
        }

        if (System.Linq.Enumerable.Count(GetSelectedItems()) == 0)
        {
            return;
        }

        var contactPerson = ContactPersonData.GetContactPerson(_dbConnectionFactory, GetSelectedItems()[0].Id);

        var form = new ContactPersonForm(_view, _dbConnectionFactory, contactPerson)
        {
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent
        };

        if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
        {
            // Reloading before PopulateItems picks up whatever the form saved; SetModified then
            // flags the dialog as changed.
            items = ContactPersonData.GetAllContacts(_dbConnectionFactory);

            PopulateItems();
            SetModified(true);
        }
    }

    protected override void OnConfirm()
    {
    }

    protected override bool ConfirmRemove()
    {
        // Deletion and reload happen only if the base confirmation passes, and each selected
        // contact is removed by its own call; the method returns true in either case.
        if (base.ConfirmRemove())
        {
            foreach (NameIdPair item in GetSelectedItems())
            {
                ContactPersonData.RemoveContactPerson(_dbConnectionFactory, item.Id);
            }

            items = ContactPersonData.GetAllContacts(_dbConnectionFactory);

            PopulateItems();
        }
        return true;
    }

    protected override void OnEdit()
    {
        // Unlike CallBackDelegate, the form is opened without a contact person.
        var form = new ContactPersonForm(_view, _dbConnectionFactory)
        {
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent
        };

        if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
        {
            items = ContactPersonData.GetAllContacts(_dbConnectionFactory);

            PopulateItems();
            SetModified(true);
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        components = new Container();
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        Text = "Выбор заказчика / Выберите заказчика";
    }
}
