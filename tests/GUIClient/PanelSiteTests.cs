using ConfigurationConfig.Api;
using ConfigurationConfig.Customers;
using GUIClient;
using RalroLin.Api;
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
    }
}
