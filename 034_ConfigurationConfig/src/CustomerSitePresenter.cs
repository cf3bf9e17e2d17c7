using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ConfigurationConfig.Api;
using ConfigurationConfig.Customers;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;

/// <summary>
/// Opens the customer and site views and the dialogs they use.
/// </summary>
internal sealed class CustomerSitePresenter : ICustomerSitePresenter
{
    private readonly IUdDbConnectionFactory _connectionFactory;
    private readonly IUdFailureLog _failureLog;
    private readonly INameProvider _nameProvider;

    internal CustomerSitePresenter(IUdDbConnectionFactory connectionFactory, IUdFailureLog failureLog, INameProvider nameProvider)
    {
        _connectionFactory = connectionFactory;
        _failureLog = failureLog;
        _nameProvider = nameProvider;
    }

    IDisposable ICustomerSitePresenter.CreateSiteView(bool canAddPanel, Action<NameIdPair> addNewPanelAction, out ICustomerSiteView view)
    {
        SiteAssignmentForm form = new SiteAssignmentForm(_nameProvider, false, null);
        form.AddNewPanelAction = canAddPanel ? addNewPanelAction : null;
        view = form;
        return form;
    }

    void ICustomerSitePresenter.ShowCustomerSiteView(ICustomerSiteView view, IAuthorizationManager authManager, Func<ICollection<NameIdPair>> panelListProvider, out bool modified)
    {
        modified = new CustomerSitesPresenter(this, _connectionFactory, _nameProvider, view, authManager, panelListProvider).HasChanges();
    }

    /// <summary>
    /// The new customer is stored when its dialog is confirmed.
    /// </summary>
    bool ICustomerSitePresenter.CreateCustomer(out CustomerData customer)
    {
        customer = new CustomerData();
        return EditAndStore(customer, true);
    }

    bool ICustomerSitePresenter.EditCustomer(CustomerData customer)
    {
        return EditAndStore(customer, false);
    }

    bool ICustomerSitePresenter.SelectTags(out IEnumerable<TagData> tags)
    {
        using (TagPickerDialog dialog = new TagPickerDialog(_connectionFactory, false))
        {
            bool selected = dialog.ShowDialog() == DialogResult.OK;
            tags = selected ? dialog.GetSelectedTags() : null;
            return selected;
        }
    }

    private bool EditAndStore(CustomerData customer, bool isNew)
    {
        using (CustomerEditForm form = new CustomerEditForm(this, isNew, _connectionFactory, _failureLog, _nameProvider, customer))
        {
            if (form.ShowDialog() != DialogResult.OK)
            {
                return false;
            }
        }
        CustomerData.StoreCustomerData(_connectionFactory, _failureLog, customer);
        return true;
    }
}
