using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ConfigurationConfig.Customers;

namespace ConfigurationConfig.Api
{
    /// <summary>
    /// The view of customers and their sites.
    /// </summary>
    public interface ICustomerSiteView
    {
        event EventHandler OnCustomerEditClick;

        event EventHandler OnCustomerNewClick;

        event EventHandler OnCustomerDeleteClick;

        event EventHandler OnSiteEditClick;

        event EventHandler OnSiteNewClick;

        event EventHandler OnSiteDeleteClick;

        event Action<int[], int> OnMoveSitesToCustomer;

        IAuthorizationManager AuthManager { get; set; }

        List<NameIdPair> CustomerList { get; set; }

        ICollection<int> CommonUsersCustomers { get; set; }

        ICollection<int> SitesWithPanel { get; set; }

        ICollection<NameIdPair> DevicesList { set; }

        IDictionary<int, int> PanelInSite { set; }

        Action<NameIdPair> AddNewPanelAction { get; set; }

        List<SiteParenCustomer> SiteList { set; }

        IEnumerable<NameIdPair> LostSites { set; }

        NameIdPair SelectedCustomer { get; set; }

        List<SiteParenCustomer> SelectedSite { get; }

        DialogResult ShowForm();
    }
}
