using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ConfigurationConfig.Api;
using RalroLin.Api;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using ZalvaRel.IoC;

namespace GUIClient
{
    /// <summary>
    /// One panel as the panel lists show it: name, account code, site, customer and type. A panel
    /// whose plug-in is not loaded is lost; a panel of a customer with common users is marked so.
    /// </summary>
    internal sealed class PanelDescription
    {
        internal int Id { get; private set; }

        internal string Name { get; private set; }

        internal string AccountCode { get; private set; }

        internal int? SiteId { get; private set; }

        internal string SiteName { get; private set; }

        internal string CustomerName { get; private set; }

        internal string PanelType { get; private set; }

        internal bool CommonUsers { get; private set; }

        internal bool Lost { get; private set; }

        /// <summary>
        /// The panels of the database the logged-in user may see, one entry per panel.
        /// </summary>
        internal static IList<PanelDescription> LoadPanelsDescriptions(IUdDbConnectionFactory appDbFactory, IRunningPlugins plugins, IAuthorizationManager authorizationManager)
        {
            var panels = new Dictionary<int, PanelDescription>();
            using (IDbConnection connection = appDbFactory.CreateConnection())
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = @"
SELECT
    D.ID, D.DISPLAYED_NAME, P.CLASS,
    S.id, S.name,
    C.name,
    A.PANEL_CODE,
    CU.ID_CUSTOMER
FROM $DEVICES$ D
LEFT JOIN $PLUGINS$ P ON D.TYPE=P.ID
LEFT OUTER JOIN dbo.Panels SP ON SP.id=D.ID
LEFT OUTER JOIN dbo.Sites S ON SP.siteId=S.id
LEFT OUTER JOIN dbo.CrossTableCustomersSites CS ON CS.siteId=S.id
LEFT OUTER JOIN dbo.Customers C ON C.id=CS.customerId
LEFT OUTER JOIN SYS_PANEL_CODE A ON A.PANEL_ID=D.ID
LEFT OUTER JOIN CUSTOMER_COMMON_USERS CU ON CU.ID_CUSTOMER=C.ID
";
                using (IDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        int id = reader.GetInt32(0);
                        if (panels.ContainsKey(id))
                            continue;

                        PluginData plugin = reader.IsDBNull(2) ? null : plugins.GetPlugin(reader.GetGuid(2));
                        panels.Add(id, new PanelDescription
                        {
                            Id = id,
                            Name = reader.IsDBNull(1) ? string.Empty : reader.GetString(1),
                            SiteId = reader.IsDBNull(3) ? (int?)null : reader.GetInt32(3),
                            SiteName = reader.IsDBNull(4) ? string.Empty : reader.GetString(4),
                            CustomerName = reader.IsDBNull(5) ? string.Empty : reader.GetString(5),
                            AccountCode = reader.IsDBNull(6) ? string.Empty : reader.GetString(6),
                            CommonUsers = !reader.IsDBNull(7),
                            PanelType = plugin == null ? string.Empty : plugin.Resolve<IUdPluginInfo>().GetDisplayName(),
                            Lost = plugin == null,
                        });
                    }
                }
            }

            var authorized = new HashSet<int>(authorizationManager.FilterDeviceList(panels.ToDictionary(p => p.Key, p => p.Value.SiteId)));
            return panels.Values.Where(p => authorized.Contains(p.Id)).ToList();
        }
    }
}
