using System.Collections.Generic;
using System.Windows.Forms;
using ConfigurationConfig.Api;
using ConfigurationConfig.Customers;
using GUIClient;
using RalroLin.Api;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using Tests.ConfigurationConfig;
using Xunit;
using ZalvaRel.IoC;

namespace Tests.GUIClient
{
    /// <summary>
    /// A panel's site, as the panel form stores it and reads it when the panel is opened.
    /// </summary>
    public sealed class PanelSiteTests : GuiClientTestBase
    {
        /// <summary>
        /// The panel form's OK stores the panel with its site (StorePanelData); opening the panel
        /// again (GetPanelData) reads that site and its customer.
        /// </summary>
        [Fact]
        public void SiteStoredByThePanelFormIsReadWhenThePanelIsOpened()
        {
            TestPanelPlugin.Register(services, database);
            var plugins = services.Resolve<IRunningPlugins>();
            int site = new SiteData { Name = "South gate" }.Store(database, CustomerData.StoreCustomerData(database, database, new CustomerData { FullName = "Initech" }));
            int panel = SysPanelData.StorePanelData(database, new SysPanelData { Name = "Panel 1", PluginData = plugins.GetPlugin(TestPanelPlugin.Type), Site = new NameIdPair("South gate", site) }, skipSite: false);

            SysPanelData opened = SysPanelData.GetPanelData(database, plugins, panel);

            Assert.Equal(site, opened.Site?.Id);
            Assert.Equal("Initech", opened.Customer?.Name);
        }

        /// <summary>
        /// The customer and site view, opened from the main window while one panel has a site and another
        /// none (its Panels row, which every device gets, with no site), marks the site that has a panel.
        /// </summary>
        [Fact]
        public void CustomerViewMarksTheSitesWithPanelsWhileAPanelHasNone()
        {
            foreach (UdPermissionType permission in new[] { UdPermissionType.UD_DevAssignSite, UdPermissionType.ConfigurationConfigEditSyncGroup, UdPermissionType.AdminAllPanels })
                Permit(permission);
            TestPanelPlugin.Register(services, database);
            int panel = TestPanelPlugin.AddPanel(database, "Panel 1");
            database.Execute("INSERT INTO [UD].[DEVICES] ([TYPE], [DISPLAYED_NAME]) VALUES (" + TestPanelPlugin.Identifier + ", N'Panel 2')");
            PanelExplorer explorer = MainWindow();
            Assert.Equal(LoginUserResult.Success, services.Resolve<IAuthorizationManager>().Login("op", "secret1"));
            ICollection<int> marked = null;
            ApplicationDatabase.OnDialog("SiteAssignmentForm", view =>
            {
                marked = ((ICustomerSiteView)view).SitesWithPanel;
                view.Close();
            });

            Invoke(explorer, "customerBtn_Click");

            Assert.Equal(new[] { System.Convert.ToInt32(database.Scalar("SELECT [siteId] FROM [dbo].[Panels] WHERE [id] = " + panel)) }, marked);
        }
    }
}
