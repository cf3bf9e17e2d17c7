using System;
using System.Linq;
using System.Windows.Forms;
using ConfigurationConfig.Api;
using ConfigurationConfig.Customers;
using ConfigurationConfig.Models;
using RalroLin.Api;
using UdPluginApi.Data;
using Xunit;
using ZalvaRel.IoC;

namespace Tests.ConfigurationConfig
{
    /// <summary>
    /// Operators with the customers and sites of the customer editor: operator "op" of group 2
    /// ("Operators"), customer "ACME" with site "North gate".
    /// </summary>
    [Collection("ConfigurationConfig login")]
    public sealed class OperatorCustomerTests : IDisposable
    {
        private readonly ApplicationDatabase database = new ApplicationDatabase();
        private readonly IServiceProvider services;
        private readonly int customerId;
        private readonly int siteId;
        private readonly User user;

        public OperatorCustomerTests()
        {
            services = database.Services();
            database.Execute("INSERT INTO [dbo].[Groups] ([Name]) VALUES (N'Administrators')", "INSERT INTO [dbo].[Groups] ([Name]) VALUES (N'Operators')");
            customerId = CustomerData.StoreCustomerData(database, database, new CustomerData { FullName = "ACME" });
            siteId = new SiteData { Name = "North gate" }.Store(database, customerId);
            user = new User { Name = "op", Hash = ApplicationDatabase.Hash("secret"), UserGroup = services.Resolve<IGroupService>().GetById(2), Customer = new UserCustomer() };
        }

        public void Dispose() => database.Dispose();

        private int Count(string sql) => Convert.ToInt32(database.Scalar(sql));

        /// <summary>
        /// An operator linked to a customer of the customer editor logs in, and is loaded with the
        /// customer's name.
        /// </summary>
        [Fact]
        public void OperatorWithACustomerLogsIn()
        {
            user.Customer = new UserCustomer { Details = new NameIdPair("ACME", customerId) };
            Assert.True(services.Resolve<IUserService>().Add(user));

            Assert.Equal(LoginUserResult.Success, services.Resolve<IAuthorizationManager>().Login("op", "secret"));
            Assert.Equal("ACME", services.Resolve<IUserService>().GetById(user.Id).Customer.Details.Name);
        }

        /// <summary>
        /// An operator edited to another customer is stored with that customer.
        /// </summary>
        [Fact]
        public void OperatorEditedToAnotherCustomerKeepsIt()
        {
            IUserService users = services.Resolve<IUserService>();
            int other = CustomerData.StoreCustomerData(database, database, new CustomerData { FullName = "Initech" });
            user.Customer = new UserCustomer { Details = new NameIdPair("Initech", other) };
            Assert.True(users.Add(user));

            User edited = users.GetById(user.Id);
            edited.Customer.Details = new NameIdPair("ACME", customerId);
            Assert.True(users.Update(edited));

            Assert.Equal("ACME", users.GetById(user.Id).Customer.Details.Name);
            Assert.Equal(1, Count("SELECT COUNT(*) FROM UserCustomer"));
        }

        /// <summary>
        /// The permissions dialog shows a panel right stored for a site as checked, and its OK
        /// again updates the stored rows rather than adding a second set.
        /// </summary>
        [Fact]
        public void SitePermissionIsShownAgainAndStoredOnce()
        {
            Assert.True(services.Resolve<IUserService>().Add(user));
            IPresenterService presenter = services.Resolve<IPresenterService>();
            object shown = null;
            DataGridView Grid(Form form) => form.Controls.OfType<DataGridView>().Single();

            ApplicationDatabase.OnDialog("PermissionsForm", form => { Grid(form).Rows[0].Cells[0].Value = true; ((Button)form.AcceptButton).PerformClick(); });
            presenter.ShowPermissions(user.Id, null);
            ApplicationDatabase.OnDialog("PermissionsForm", form => { shown = Grid(form).Rows[0].Cells[0].Value; ((Button)form.AcceptButton).PerformClick(); });
            presenter.ShowPermissions(user.Id, null);

            Assert.Equal(true, shown);
            Assert.Equal(1, Count("SELECT COUNT(*) FROM UserPermission WHERE SiteIdentifier = " + siteId + " AND Value = 1"));
        }

        /// <summary>
        /// A panel permission taken away from a group is taken from its operators' sites too.
        /// </summary>
        [Fact]
        public void PanelPermissionTakenFromTheGroupLeavesItsOperatorsSites()
        {
            Assert.True(services.Resolve<IUserService>().Add(user));
            services.Resolve<IUserPermissionStore>().SaveUserPermissions(new[] { new UserPermission { SiteIdentifier = siteId, PermissionType = UdPermissionType.PanelRead, Value = 1 } }, user.Id);
            IGroupPermissionStore store = services.Resolve<IGroupPermissionStore>();
            GroupPermission Read() => store.GetGroupPermissions().Single(p => p.GroupId == 2 && p.PermissionType == UdPermissionType.PanelRead);
            GroupPermission read = Read();
            read.Value = 1;
            store.SaveGroupPermissions(services.Resolve<IUserService>(), new[] { read });

            read = Read();
            read.Value = 0;
            store.SaveGroupPermissions(services.Resolve<IUserService>(), new[] { read });

            Assert.Equal(0, Count("SELECT COUNT(*) FROM UserPermission WHERE UserIdentifier = " + user.Id));
        }
    }
}
