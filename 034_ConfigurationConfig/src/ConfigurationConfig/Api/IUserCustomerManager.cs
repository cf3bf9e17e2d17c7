using System.Collections.Generic;
using ConfigurationConfig.Models;

namespace ConfigurationConfig.Api
{
    /// <summary>
    /// The customers and sites operators are bound to.
    /// </summary>
    public interface IUserCustomerManager
    {
        UserCustomer GetUserCustomer(int? userId);

        List<int> GetUserSiteIds(User user);

        void SaveUser(User user);

        void SaveUserCustomer(User user);
    }
}
