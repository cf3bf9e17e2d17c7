using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ConfigurationConfig.Api;
using ConfigurationConfig.Customers;
using GUIClient;
using GUIClient.Api;
using RalroLin.Api;
using Tests.ConfigurationConfig;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Utilities.CommonUsers;
using Xunit;
using ZalvaRel.IoC;

namespace Tests.GUIClient
{
    /// <summary>
    /// The panel form's save moving a panel of the BraleNix plug-in (009), which offers common
    /// users, onto a site of a customer with common users.
    /// </summary>
    public sealed class PanelSiteAssignmentTests : GuiClientTestBase
    {
        private const int Identifier = 2;

        private readonly List<string> told = new List<string>();
        private readonly Timer messageBoxes = new Timer { Interval = 100 };

        public PanelSiteAssignmentTests()
        {
            database.PassDatabaseStart(services);
            // The form's message boxes are read and answered Yes, as the operator would; the plug-in's
            // key editor, which opens for the panel's default parameters, is cancelled once its
            // modal loop runs (a tick after it shows).
            var editors = new HashSet<Form>();
            messageBoxes.Tick += (sender, args) =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(form => form.GetType().Name == "MessageBoxForm" && form.Visible).ToList())
                {
                    told.Add((string)box.GetType().GetField("msgbox_text", Private).GetValue(box));
                    box.DialogResult = DialogResult.Yes;
                }
                foreach (Form editor in Application.OpenForms.Cast<Form>().Where(form => form.GetType().Name == "MasterEncryptionKeyEditor" && form.Visible).ToList())
                {
                    if (!editors.Add(editor)) editor.DialogResult = DialogResult.Cancel;
                }
            };
        }

        public override void Dispose()
        {
            messageBoxes.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// The plug-in class over 069's plug-in services, registered with the running plug-ins as
        /// TestPanelPlugin is (the scanner stops at its hidden display name, PluginTests).
        /// </summary>
        private void RegisterPlugin()
        {
            Guid type = new Guid("DB7F20E8-4F2D-4d7a-8CF0-BD5C780CEF8F");
            database.Execute("INSERT INTO [UD].[PLUGINS] ([ID], [CLASS], [VERSION], [CONTEXT], [DBNAME]) VALUES (" + Identifier + ", '" + type + "', '4.12.1', 'AlarmSuite', 'AlarmSuite')");
            Assembly ralroLin = typeof(IAppType).Assembly;
            Type providerType = ralroLin.GetType("RalroLin.Tools.PluginServiceProvider", true);
            object provider = Activator.CreateInstance(providerType, BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { services, "AlarmSuite" }, null);
            var data = new PluginData(new BraleNixAPlugin.BraleNixAPanelPlugin((IServiceProvider)provider), type, UdCommunicationType.ActiveUd2, Guid.Empty, Identifier, "AlarmSuite");
            providerType.GetMethod("SetPluginData", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(provider, new object[] { data });
            Type registry = ralroLin.GetType("IPluginRegistry", true);
            registry.GetMethod("AddPlugin").Invoke(services.GetService(registry), new object[] { data });
        }

        /// <summary>
        /// A panel without a site is moved onto the customer's site: once the operator confirms the
        /// common users' assignment, the form stores the panel and leaves its site to the
        /// assignment, whose site check wants a panel without one. The assignment then stops at
        /// opening the panel's context, at 069's hidden device check (StringLookup -1350915440):
        /// the operator is told, and the panel stays without a site. (The site selector stops at
        /// its hidden image list resource, so the site is set as it would set it; 069's own
        /// connection parameters are read by hidden SQL, so the form is given them; the form isn't
        /// shown, its type list drawing the plug-in's hidden display name, and its OK is run.)
        /// </summary>
        [Fact]
        public void MovingAPanelOntoACommonUsersSiteLeavesTheSiteToTheAssignment()
        {
            RegisterPlugin();
            int customer = CustomerData.StoreCustomerData(database, database, new CustomerData { FullName = "Initech", CommonUsers = new CommonUsersSettings(UdCommonUsers.Duress.AddLastDigit, 4, 10, 50) });
            int site = new SiteData { Name = "South gate" }.Store(database, customer);
            database.Execute("INSERT INTO [UD].[DEVICES] ([TYPE], [DISPLAYED_NAME]) VALUES (" + Identifier + ", N'Panel 1')");
            int panel = Convert.ToInt32(database.Scalar("SELECT MAX([ID]) FROM [UD].[DEVICES]"));
            var parameters = (IUdAuthorizationParametersHelper)Fake.Create((method, arguments) => null, new List<string>(), typeof(IUdAuthorizationParametersHelper));
            messageBoxes.Start();

            using (var form = new PanelForm(services.Resolve<IHelpFile>(), services.Resolve<global::GUIClient.CommonUsers.IApplicationTypeId>(), services.Resolve<ICustomerSitePresenter>(), database,
                services.Resolve<IContextFactory>(), services.Resolve<IRunningPlugins>(), services.Resolve<IApplicationSession>(), failures, services.Resolve<IAuthorizationManager>(),
                database, parameters, services.Resolve<ILog>(), configuration => true, true, panel))
            {
                typeof(PanelForm).GetField("selectedSite", Private).SetValue(form, new NameIdPair("South gate", site));
                typeof(PanelForm).GetMethod("OkClick", Private).Invoke(form, new object[] { null, EventArgs.Empty });

                Assert.Equal(DialogResult.OK, form.DialogResult);
            }

            Assert.Equal(global::GUIClient.Properties.Resources.CommonUsersAssign, told[0]);
            Assert.Contains("unrecognized token: \"#\"", told[1]);
            Assert.Contains(failures.Lines, line => line.StartsWith("GUIClient.PanelForm.OkClick attach to common users FAILED") && line.Contains("DeviceExistenceChecker"));
            Assert.Null(SiteData.ReadPanelSiteList(database, new[] { panel }).Single().Value);
        }
    }
}
