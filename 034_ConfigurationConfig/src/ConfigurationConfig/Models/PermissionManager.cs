/*
 * Builds and serves the fixed permission catalog: 25 permissions split over the Admin, Panel and
 * Global group types, three group headings, and the dependency rules between permissions. Both
 * lists live in static fields and are filled together by InitPermissions the first time Items or
 * Groups is read. Every later read returns the same objects, so a change to a Permission's Value
 * is seen by all callers. GroupPermission.GroupType also goes through Items, so reading it builds
 * the catalog as well.
 */
using System.Collections.Generic;
using System.Linq;
using UdPluginApi.Data;
using Properties = ConfigurationConfig.Properties;

namespace ConfigurationConfig.Models
{
    public static class PermissionManager
    {

        /// <summary>
        /// Null until first access; the getters treat null as the sign that the catalog still has
        /// to be built.
        /// </summary>
        private static List<Permission> _items;
        private static List<PermissionGroup> _groups;

        /// <summary>
        /// Permissions are added before the dependency rules because the rule overload finds its
        /// owner with Items.Single and throws if that type has not been added yet. The description
        /// texts are read from resources once, here, so they keep the culture in effect at first
        /// access.
        /// </summary>
        private static void InitPermissions()
        {
            // Creating _items first means the Items getter, which the rule overload calls during
            // this method, sees a non-null list and does not start a second build.
            _items = new List<Permission>();
            _groups = new List<PermissionGroup>();

            // Admin
            Add(UdPermissionType.AdminAllPanels, Properties.Resources.AccessToAllPanelsText, PermissionGroupType.Admin);
            Add(UdPermissionType.AdminOperators, Properties.Resources.EditOperatorsText, PermissionGroupType.Admin);

            // Panels
            Add(UdPermissionType.PanelCAndCOverview, Properties.Resources.CommandAndControlViewText, PermissionGroupType.Panel);
            Add(UdPermissionType.PanelCAndCActions, Properties.Resources.CommandAndControlActionsText, PermissionGroupType.Panel);
            Add(UdPermissionType.PanelSecureAccess, Properties.Resources.SecureAccessText, PermissionGroupType.Panel);
            Add(UdPermissionType.PanelDiagnostics, Properties.Resources.DiagnosticsText, PermissionGroupType.Panel);
            Add(UdPermissionType.PanelCAndCFlags, Properties.Resources.CommandAndControlFlagSetupText, PermissionGroupType.Panel);
            Add(UdPermissionType.PanelEditConfig, Properties.Resources.EditPanelConfigurationDataText, PermissionGroupType.Panel);
            Add(UdPermissionType.PanelUploadEvents, Properties.Resources.UploadingPanelEventLogText, PermissionGroupType.Panel);
            Add(UdPermissionType.PanelRead, Properties.Resources.ReadFromPanelText, PermissionGroupType.Panel);
            Add(UdPermissionType.PanelWriteAndRead, Properties.Resources.ReadAndWriteToPanelText, PermissionGroupType.Panel);
            Add(UdPermissionType.PanelBrowse, Properties.Resources.BrowsePanelDataText, PermissionGroupType.Panel);

            // Global
            Add(UdPermissionType.ConfigExport, Properties.Resources.ExportPanelConfigurationText, PermissionGroupType.Global);
            Add(UdPermissionType.AdminUser, Properties.Resources.EditUsersInPanelText, PermissionGroupType.Global);
            Add(UdPermissionType.AdminUserGroups, Properties.Resources.EditUserGroupsInPanelText, PermissionGroupType.Global);
            Add(UdPermissionType.PanelEditRestorePoints, Properties.Resources.RemovingRestorePointsText, PermissionGroupType.Global);
            Add(UdPermissionType.AdminCreatePanels, Properties.Resources.CreatingPanelsText, PermissionGroupType.Global);
            Add(UdPermissionType.AdminDeletePanels, Properties.Resources.DeletingPanelsText, PermissionGroupType.Global);
            Add(UdPermissionType.AdminConnectToPanels, Properties.Resources.ConnectToPanelText, PermissionGroupType.Global);
            Add(UdPermissionType.AdminRunTaskSchedulerGUI, Properties.Resources.RunTaskSchedulerGUIText, PermissionGroupType.Global);
            Add(UdPermissionType.AdminRunCommunicationMonitorGUI, Properties.Resources.RunCommunicationMonitorGUIText, PermissionGroupType.Global);
            Add(UdPermissionType.AdminRunGUIClient, Properties.Resources.RunGUIClientText, PermissionGroupType.Global);
            Add(UdPermissionType.AdminRunConfigurationManagerGUI, Properties.Resources.RunConfigurationManagerGUIText, PermissionGroupType.Global);
            Add(UdPermissionType.AdminCustomersAndSites, Properties.Resources.EditCustomersAndSitesText, PermissionGroupType.Global);
            Add(UdPermissionType.PanelTakePicture, Properties.Resources.TakingPicturesText, PermissionGroupType.Global);

            // Groups
            Add(PermissionGroupType.Admin, Properties.Resources.AdminRolesText);
            // Three headings, one per group type used above; a permission is listed under a
            // heading when its GroupType equals that heading's Type.
            Add(PermissionGroupType.Global, Properties.Resources.GlobalRolesText);
            Add(PermissionGroupType.Panel, Properties.Resources.PanelRelatedRolesText);

            // Dependencies
            // All Global and Admin rights are dependent on editing operators
            Add(UdPermissionType.AdminOperators, new[] {
                UdPermissionType.ConfigExport,
                UdPermissionType.AdminUser,
                UdPermissionType.PanelEditRestorePoints,
                UdPermissionType.AdminCreatePanels,
                UdPermissionType.AdminDeletePanels,
                UdPermissionType.AdminConnectToPanels,
                UdPermissionType.AdminRunTaskSchedulerGUI,
                UdPermissionType.AdminRunGUIClient,
                UdPermissionType.AdminRunConfigurationManagerGUI,
                UdPermissionType.AdminRunCommunicationMonitorGUI,
                UdPermissionType.AdminCustomersAndSites,
                UdPermissionType.PanelTakePicture,
                UdPermissionType.AdminUserGroups,
                // All Panel rights are dependent on editing operators
                UdPermissionType.PanelCAndCOverview,
                UdPermissionType.PanelCAndCActions,
                UdPermissionType.PanelEditConfig,
                UdPermissionType.PanelUploadEvents,
                UdPermissionType.PanelRead,
                UdPermissionType.PanelWriteAndRead,
                UdPermissionType.PanelBrowse,
                UdPermissionType.PanelDiagnostics,
                UdPermissionType.PanelSecureAccess,
                UdPermissionType.PanelCAndCFlags }, DependencyFlags.Grayed | DependencyFlags.Readonly);

            // panel readwrite is dependent on panel read rights
            Add(UdPermissionType.PanelWriteAndRead, new[] { UdPermissionType.PanelRead }, DependencyFlags.Grayed | DependencyFlags.Readonly);
            // panel actions is dependent on panel cc rights
            Add(UdPermissionType.PanelCAndCActions, new[] { UdPermissionType.PanelCAndCOverview }, DependencyFlags.Grayed | DependencyFlags.Readonly);
            // panel edit configuration is dependent on panel browse rights 
            Add(UdPermissionType.PanelEditConfig, new[] { UdPermissionType.PanelBrowse }, DependencyFlags.Grayed | DependencyFlags.Readonly);
            // panel diagnostics is dependent on panel cc rights
            Add(UdPermissionType.PanelDiagnostics, new[] { UdPermissionType.PanelCAndCOverview }, DependencyFlags.Grayed | DependencyFlags.Readonly);
            // panel secure access is dependent on panel actions and cc rights
            Add(UdPermissionType.PanelSecureAccess, new[] { UdPermissionType.PanelCAndCActions, UdPermissionType.PanelCAndCOverview }, DependencyFlags.Grayed | DependencyFlags.Readonly);
            // panel flags is dependent on panel cc rights 
            Add(UdPermissionType.PanelCAndCFlags, new[] { UdPermissionType.PanelCAndCOverview }, DependencyFlags.Grayed | DependencyFlags.Readonly);

        }

        /// <summary>
        /// Builds the whole catalog on the first read if needed, then returns the shared list
        /// itself, typed as IEnumerable.
        /// </summary>
        public static IEnumerable<PermissionGroup> Groups
        {
            get
            {
                if (_groups == null)
                {
                    InitPermissions();
                }
                return _groups;
            }
        }

        /// <summary>
        /// SingleOrDefault returns null for a type not in the catalog, so reading GroupType then
        /// throws NullReferenceException; a duplicate type would throw InvalidOperationException.
        /// Example: AdminUser gives Global.
        /// </summary>
        public static PermissionGroupType GetGroupType(UdPermissionType type)
        {
            return Items.SingleOrDefault(c => c.Type == type).GroupType;
        }

        /// <summary>
        /// Items is read at call time but the filter runs lazily on enumeration.
        /// ItemsByGroup(Admin) yields AdminAllPanels then AdminOperators, in the order they were
        /// added.
        /// </summary>
        public static IEnumerable<Permission> ItemsByGroup(PermissionGroupType kind)
        {
            return Items.Where(c => c.GroupType == kind);
        }

        /// <summary>
        /// Same lazy build as Groups; either getter fills both lists.
        /// </summary>
        public static IEnumerable<Permission> Items
        {
            get
            {
                if (_items == null)
                {
                    InitPermissions();
                }
                return _items;
            }
        }

        /// <summary>
        /// Writes straight into _items, so it only works inside InitPermissions after the list has
        /// been created.
        /// </summary>
        private static void Add(UdPermissionType type, string description, PermissionGroupType kind)
        {
            _items.Add(new Permission(type, description, kind));
        }

        /// <summary>
        /// Writes straight into _groups and has the same precondition.
        /// </summary>
        private static void Add(PermissionGroupType group, string description)
        {
            _groups.Add(new PermissionGroup(group, description));
        }

        /// <summary>
        /// Appends one rule to the permission of the given type. Each call adds a new Dependency,
        /// so calling twice for one type leaves two rules rather than merging them.
        /// </summary>
        private static void Add(UdPermissionType type, UdPermissionType[] dependenciesOn, DependencyFlags dependencyFlags)
        {
            Items.Single(c => c.Type == type).DependenciesOn.Add(new Dependency(dependenciesOn, dependencyFlags));
        }


    }
}
