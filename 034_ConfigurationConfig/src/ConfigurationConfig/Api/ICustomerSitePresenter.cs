using System;
using System.Collections.Generic;
using ConfigurationConfig.Customers;

namespace ConfigurationConfig.Api
{
    /// <summary>
    /// Opens the customer and site views.
    /// </summary>
    public interface ICustomerSitePresenter
    {
        IDisposable CreateSiteView(bool canAddPanel, Action<NameIdPair> addNewPanelAction, out ICustomerSiteView view);

        void ShowCustomerSiteView(ICustomerSiteView view, IAuthorizationManager authManager, Func<ICollection<NameIdPair>> panelListProvider, out bool modified);

        bool CreateCustomer(out CustomerData customer);

        bool EditCustomer(CustomerData customer);

        bool SelectTags(out IEnumerable<TagData> tags);
    }
}
