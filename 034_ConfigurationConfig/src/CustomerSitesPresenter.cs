/*
 * Coordinates a customers-and-sites window: the view raises events for creating, editing, deleting
 * and moving customers and sites, and each handler writes through CustomerData or SiteData and
 * then refreshes the view. The constructor wires the handlers, loads customers and sites, and
 * shows the form, keeping its result for GetDialogResult. OnTreeNodeSelect reloads customer and
 * panel data and sets the changed flag from its first argument. LoadData splits all sites into
 * those attached to a customer and unattached ones. HasChanges reports the flag to the caller
 * after the form closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Framework.UilsSupport;

using ConfigurationConfig.Api;
using ConfigurationConfig.Customers;
using ConfigurationConfig.Properties;

internal sealed class CustomerSitesPresenter
{
    private readonly ICustomerSitePresenter mainPresenter;
    private readonly IUdDbConnectionFactory connectionFactory;
    private readonly INameProvider resources;
    private readonly ICustomerSiteView view;
    /// <summary>
    /// Optional source of devices. When it is null, the device list and panel-in-site mapping are
    /// left untouched.
    /// </summary>
    private readonly Func<ICollection<NameIdPair>> panelListProvider;
    /// <summary>
    /// Overwritten on each OnTreeNodeSelect call with its forceReload argument, and set directly by
    /// the move and site edit handlers.
    /// </summary>
    private bool listWasModifiedFlag;
    private readonly DialogResult openFormResult;

    internal CustomerSitesPresenter(ICustomerSitePresenter presenter, IUdDbConnectionFactory factory, 
                                     INameProvider r, ICustomerSiteView v, IAuthorizationManager auth,
                                     Func<ICollection<NameIdPair>> deviceProvider)
    {
        mainPresenter = presenter;
        connectionFactory = factory;
        resources = r;
        view = v;
        panelListProvider = deviceProvider;
        view.AuthManager = auth;
        view.OnCustomerNewClick += OnCustomerNewClick;
        view.OnCustomerDeleteClick += OnCustomerDeleteClick;
        view.OnCustomerEditClick += OnCustomerEditClick;
        view.OnSiteEditClick += OnSiteEditClick;
        view.OnSiteDeleteClick += OnSiteDeleteClick;
        view.OnSiteNewClick += OnSiteNewClick;
        view.OnMoveSitesToCustomer += OnMoveSitesToCustomer;
        // Loads customers and clears the changed flag before the form is shown. Passing 0 selects
        // no customer.
        OnTreeNodeSelect(false, 0);
        LoadData();
        // The constructor does not return until ShowForm returns, and its result is stored for
        // GetDialogResult.
        openFormResult = view.ShowForm();
    }

    internal bool HasChanges()
    {
        return listWasModifiedFlag;
    }

    private void SetListWasModified(bool value)
    {
        listWasModifiedFlag = value;
    }

    internal DialogResult GetDialogResult()
    {
        return openFormResult;
    }

    /// <summary>
    /// The view is refreshed only when at least one site was actually moved.
    /// </summary>
    private void OnMoveSitesToCustomer(int[] siteId, int newCustomerId)
    {
        if (SiteData.MoveSitesToCustomer(connectionFactory, newCustomerId, siteId) > 0)
        {
            CustomerData.GetCustomerData(connectionFactory, view.SelectedCustomer.Id, false, false);
            LoadData();
            SetListWasModified(true);
        }
    }

    private void LoadData()
    {
        var allSites = SiteData.GetAllSites(connectionFactory);
        // Sites attached to any customer. Their ids go into a set for constant-time lookups below.
        var allSitesWithCustomers = CustomerData.GetCustomerSites(connectionFactory, allSites);
        var siteIdSet = new HashSet<int>(allSitesWithCustomers.Select(s => s.Id));
        view.SiteList = CustomerData.GetCustomerSites(connectionFactory, allSites);
        // Unattached sites are all sites whose id is missing from that set: if all sites are 1, 2
        // and 3 and customers hold 1 and 3, LostSites is [2].
        view.LostSites = allSites.Where(s => !siteIdSet.Contains(s.Id)).ToList();
    }

    private void OnSiteNewClick(object sender, EventArgs e)
    {
        if (view.SelectedCustomer == null)
            return;

        // The id is captured before the dialog opens, so the site is added to the customer that
        // was selected when the click happened.
        int selectedCustomerId = view.SelectedCustomer.Id;
        CustomerSiteForm form = new CustomerSiteForm(mainPresenter, connectionFactory, resources, selectedCustomerId);
        form.StartPosition = FormStartPosition.CenterParent;
        if (form.ShowDialog() == DialogResult.OK)
        {
            // The customer is read again from the database before the new site is attached to it.
            var customer = CustomerData.GetCustomerData(connectionFactory, selectedCustomerId, false, false);
            CustomerData.AddSite(connectionFactory, customer, form.GetSite());
            LoadData();
            // Reselecting the customer by id restores the view's selection after the reload and
            // marks the list as changed.
            OnTreeNodeSelect(true, selectedCustomerId);
        }
    }

    private void OnSiteDeleteClick(object sender, EventArgs e)
    {
        if (view.SelectedCustomer == null)
            return;
        int customerId = view.SelectedCustomer.Id;
        if (view.SelectedSite == null)
            return;
        if (MessageBox.Show(Resources.RemoveItems, 
            Resources.WarningTitle, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.Cancel)
            return;

        bool someValuesDontWork = false;
        // Every selected site is attempted even after a failure, and a single warning is shown at
        // the end.
        foreach (var site in view.SelectedSite)
        {
            if (!SiteData.RemoveSite(connectionFactory, site.Id))
                someValuesDontWork = true;
        }
        if (someValuesDontWork)
            MessageBox.Show(Resources.CannotRemoveSitesOrCustomers,
                Resources.WarningTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        // The reload runs whether or not removals failed, so the view shows what is actually left.
        LoadData();
        OnTreeNodeSelect(true, customerId);
    }

    private void OnSiteEditClick(object sender, EventArgs e)
    {
        if (view.SelectedSite == null)
            return;
        var customerId = view.SelectedCustomer.Id;
        // Only the first selected site is edited, and it is read fresh from the database.
        var site = SiteData.GetSite(connectionFactory, view.SelectedSite[0].Id, false);
        using (CustomerSiteForm form = new CustomerSiteForm(mainPresenter, connectionFactory, resources, site))
        {
            form.StartPosition = FormStartPosition.CenterParent;
            if (form.ShowDialog() == DialogResult.OK)
            {
                // Only the site list is refreshed here; customers and unattached sites keep their
                // current data.
                var listOfSites = SiteData.GetAllSites(connectionFactory);
                view.SiteList = CustomerData.GetCustomerSites(connectionFactory, listOfSites);
                SetListWasModified(true);
            }
        }
    }

    private void OnCustomerNewClick(object sender, EventArgs e)
    {
        CustomerData customer;
        if (mainPresenter.CreateCustomer(out customer))
            OnTreeNodeSelect(true, customer.Id.Value);
    }

    private void OnCustomerDeleteClick(object sender, EventArgs e)
    {
        if (view.SelectedCustomer == null)
            return;
        if (MessageBox.Show(Resources.RemoveItems, 
            Resources.WarningTitle, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.Cancel)
            return;

        bool someValueDoentWork = false;
        var customer = CustomerData.GetCustomerData(connectionFactory, view.SelectedCustomer.Id, true, false);

        // Sites are removed before the customer. The customer itself is removed only if every site
        // removal succeeded.
        foreach (var site in customer.Sites)
        {
            if (!SiteData.RemoveSite(connectionFactory, site.Id.Value))
                someValueDoentWork = true;
        }
        if (!someValueDoentWork)
            if (!CustomerData.RemoveCustomer(connectionFactory, view.SelectedCustomer.Id))
                someValueDoentWork = true;

        if (someValueDoentWork)
            MessageBox.Show(Resources.CannotRemoveSitesOrCustomers,
                Resources.WarningTitle,
                MessageBoxButtons.OK,
                MessageBoxIcon.Exclamation);
        // Reloads with no customer selected and marks the list as changed, even when some removals
        // failed.
        OnTreeNodeSelect(true, 0);
    }

    private void OnTreeNodeSelect(bool forceReload, int selectCustomer)
    {
        // Customers are read first but assigned to the view last, after the supporting data it may
        // use to show them.
        var customers = CustomerData.GetAllCustomers(connectionFactory);
        view.CommonUsersCustomers = CustomerData.GetCommonUsersCustomers(connectionFactory);
        view.SitesWithPanel = SiteData.GetSitesWithPanels(connectionFactory);
        if (panelListProvider != null)
        {
            var devices = panelListProvider.Invoke();
            view.DevicesList = devices;
            if (devices != null && devices.Any())
            {
                // Device ids are made distinct before the query, so each device is looked up once.
                var sitesWithDeviceActivity = SiteData.ReadPanelSiteList(connectionFactory,devices.Select(s => s.Id).Distinct()).
                    ToList();
                // Devices with no site (null Value) are dropped, and the rest map each key to its
                // site id.
                view.PanelInSite =
                    sitesWithDeviceActivity.Where(gr => gr.Value != null).
                        ToDictionary(gr => gr.Key, gr => gr.Value.Id.Value);
            }
        }
        view.CustomerList = customers;
        // 0 or less leaves the selection as the view set it. A positive id that matches no
        // customer lets Find return null.
        if (selectCustomer > 0)
            view.SelectedCustomer = view.CustomerList.Find(c => c.Id == selectCustomer);
        SetListWasModified(forceReload);
    }

    private void OnCustomerEditClick(object sender, EventArgs e)
    {
        if (view.SelectedCustomer == null)
            return;

        // The customer is loaded fresh before editing. On success the same id is reselected so the
        // edited customer stays in view.
        var customer = CustomerData.GetCustomerData(connectionFactory, view.SelectedCustomer.Id, false, true);
        if (mainPresenter.EditCustomer(customer))
            OnTreeNodeSelect(true, view.SelectedCustomer.Id);
    }
}
