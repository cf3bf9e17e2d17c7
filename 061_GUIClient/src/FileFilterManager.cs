/*
 * Builds the entry lists for file dialogs from the running plugins' export and import managers,
 * and exposes them as one filter string. Each Prepare method picks the plugins it needs and
 * resolves a manager from each. It pairs every format the manager returns with its plugin and then
 * replaces the shared items list as a whole. Filter, Count and the indexer read that list, so a
 * Prepare call must come first, and a dialog's selected filter index lines up with the order in
 * which Prepare added entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GUIClient.C4;
using RalroLin.Api;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities.C4;
using ZalvaRel.IoC;

namespace GUIClient
{
    class FileFilterManager
    {
        /// <summary>
        /// Pattern for the universal template entry. PrepareImportFilters also puts it first in
        /// each combined pattern it builds.
        /// </summary>
        const string commonNativeFilter = "*.dtlx";
        readonly IRunningPlugins plugins;
        /// <summary>
        /// Starts empty, so before any Prepare call Count is 0 and Filter is an empty string. Each
        /// Prepare call assigns a new list rather than changing this one.
        /// </summary>
        IList<UdManagerFormatInfo> items = new List<UdManagerFormatInfo>();

        internal FileFilterManager(IRunningPlugins plugins)
        {
            this.plugins = plugins;
        }


        internal string Filter
        {
            get
            {
                // Each entry gives two pipe-separated parts, a label and a pattern, and the
                // entries are joined by further pipes. For example, description "Backup" with
                // filter "*.bak" followed by "Any file" with "*.*" gives "Backup (*.bak)|*.bak|Any
                // file (*.*)|*.*". A null description leaves the label as just " (*.bak)", because
                // concatenating null adds nothing.
                return String.Join("|",
                    items.Select((f) =>
                    {
                        return f.Description + " (" + f.Filter + ")" + "|" + f.Filter;
                    })
                    .ToArray());
            }
        }

        /// <summary>
        /// The null check covers items only. After construction and every Prepare call it holds a
        /// list, so this returns that list's count.
        /// </summary>
        internal int Count { get { return items == null ? 0 : items.Count; } }

        /// <summary>
        /// Passes the index straight to the list, so an index outside 0..Count-1 throws.
        /// </summary>
        internal UdManagerFormatInfo this[int index] { get { return items[index]; } }


        /// <summary>
        /// Includes only plugins of the given type that resolve an export manager. Native backup
        /// formats come before non-native ones, and there is no universal template entry. Formats
        /// with a null or empty filter are dropped.
        /// </summary>
        internal void PrepareExportBackupFilters(Guid pluginType)
        {
            var pluginFileFormats = plugins.Where(m =>
            {
                IUdExportManager exportManager;
                // The SelectMany below calls Resolve again. This guard ensures it only runs for
                // plugins where TryResolve succeeded with a non-null manager.
                return m.PluginType == pluginType && m.TryResolve(out exportManager) && exportManager != null;

            })
            .SelectMany(
                m => m.Resolve<IUdExportManager>().GetExportBackupFileFilters(),
                (m, i) => new KeyValuePair<PluginData, IUdManagerFormatInfo>(m, i));

            var list = new List<UdManagerFormatInfo>();



            // Materialising once means the two queries below share one result and do not call the
            // plugins' GetExportBackupFileFilters again.
            var pluginFileQuery = pluginFileFormats.ToArray();

            var pluginNativeFormats = from a in pluginFileQuery
                                      where a.Value.Native && !string.IsNullOrEmpty(a.Value.Filter)
                                      select a;

            foreach (var plugFormat in pluginNativeFormats)
            {
                var plugin = plugFormat.Key;
                var format = plugFormat.Value;
                list.Add(new UdManagerFormatInfo
                (
                    displayName: format.Description
                        ?? plugin.Resolve<IUdPluginInfo>().GetDisplayName(),
                    filter: format.Filter,
                    formatIdentifier: format.FormatIdentifier,
                    plugin: plugin,
                    rawInfo: format
                ));
            }

            var pluginNotNativeFormats = from a in pluginFileQuery
                                         where !a.Value.Native && !string.IsNullOrEmpty(a.Value.Filter)
                                         select a;

            foreach (var plugFormat in pluginNotNativeFormats)
            {
                var plugin = plugFormat.Key;
                var format = plugFormat.Value;
                list.Add(new UdManagerFormatInfo
                (
                    displayName: format.Description,
                    filter: format.Filter,
                    formatIdentifier: format.FormatIdentifier,
                    plugin: plugin,
                    rawInfo: format
                ));
            }


            items = list;
        }
        /// <summary>
        /// Order of entries: the universal template entry, then native export formats, then
        /// non-native ones, then two user-file entries for each plugin that offers a users
        /// provider.
        /// </summary>
        internal void PrepareExportFilters(Guid pluginType)
        {
            var pluginFileFormats = plugins.Where(m => m.PluginType == pluginType)
            .Where(m =>
            {
                IUdExportManager exportManager;
                return m.TryResolve(out exportManager) && exportManager != null;

            })
            .SelectMany(
                m => m.Resolve<IUdExportManager>().GetExportFileFilters(),
                (m, i) => new KeyValuePair<PluginData, IUdManagerFormatInfo>(m, i));

            var list = new List<UdManagerFormatInfo>();

            // Enumerated once here, so each manager's GetExportFileFilters runs a single time for
            // both loops below.
            var c = pluginFileFormats.ToArray();
            list.Add(new UdManagerFormatInfo
                (
                    displayName: Properties.Resources.UniversalTemplateFormatInfo,
                    filter: commonNativeFilter,
                    formatIdentifier: Guid.Empty,
                    plugin: null,
                    rawInfo: null
                ));

            var pluginNativeFormats = c
                .Where((a) => a.Value.Native && !string.IsNullOrEmpty(a.Value.Filter));

            foreach (var plugFormat in pluginNativeFormats)
            {
                var plugin = plugFormat.Key;
                var format = plugFormat.Value;
                list.Add(new UdManagerFormatInfo
                (
                    displayName: format.Description ?? Properties.Resources.DefaultNativeExportFileDescription,
                    filter: format.Filter,
                    formatIdentifier: format.FormatIdentifier,
                    plugin: plugin,
                    rawInfo: format
                ));
            }

            var pluginNotNativeFormats = c
                .Where((a) => !a.Value.Native && !string.IsNullOrEmpty(a.Value.Filter));

            foreach (var plugFormat in pluginNotNativeFormats)
            {
                var plugin = plugFormat.Key;
                var format = plugFormat.Value;
                list.Add(new UdManagerFormatInfo
                (
                    displayName: format.Description,
                    filter: format.Filter,
                    formatIdentifier: format.FormatIdentifier,
                    plugin: plugin,
                    rawInfo: format
                ));
            }

            // This query does not depend on the export manager. Any plugin of the given type that
            // resolves a users provider contributes entries here, even if it offered no export
            // formats.
            var usersByCardFormats = plugins
                 .Where(m => m.PluginType == pluginType)
                 .Where((m) =>
                 {
                     IUdC4UsersProvider usersProvider;
                     return m.TryResolve(out usersProvider) && usersProvider != null;
                 });
            foreach (var plugFormat in usersByCardFormats)
            {
                var plugin = plugFormat;
                // For each plugin, a card-based users format is added first and then a plain users
                // format. Each gets a new format object carried as rawInfo.
                IUdManagerFormatInfo format = new C4UserByCardsFileFormat();
                list.Add(new UdManagerFormatInfo
                (
                    displayName: format.Description,
                    filter: format.Filter,
                    formatIdentifier: format.FormatIdentifier,
                    plugin: plugin,
                    rawInfo: format
                ));

                IUdManagerFormatInfo formatUsers = new C4UsersFileFormat();
                list.Add(new UdManagerFormatInfo
                (
                    displayName: formatUsers.Description,
                    filter: formatUsers.Filter,
                    formatIdentifier: formatUsers.FormatIdentifier,
                    plugin: plugin,
                    rawInfo: formatUsers
                ));
            }
            items = list;
        }


        /// <summary>
        /// Same selection as the backup filters, but with import managers, and the universal
        /// template entry goes first. Native formats fall back to the plugin display name, and null
        /// or empty filters are dropped.
        /// </summary>
        internal void PrepareLoadFilters(Guid pluginType)
        {
            var pluginFileFormats = plugins.Where(m =>
            {
                IUdImportManager importManager;
                return m.PluginType == pluginType && m.TryResolve(out importManager) && importManager != null;

            })
            .SelectMany(
                m => m.Resolve<IUdImportManager>().GetImportFileFilters(),
                (m, i) => new KeyValuePair<PluginData, IUdManagerFormatInfo>(m, i));

            var list = new List<UdManagerFormatInfo>();



            var pluginFileQuery = pluginFileFormats.ToArray();

            list.Add(new UdManagerFormatInfo
                (
                    displayName: Properties.Resources.UniversalTemplateFormatInfo,
                    filter: commonNativeFilter,
                    formatIdentifier: Guid.Empty,
                    plugin: null,
                    rawInfo: null
                ));

            var pluginFormats = from a in pluginFileQuery
                                where a.Value.Native && !string.IsNullOrEmpty(a.Value.Filter)
                                select a;

            foreach (var plugFormat in pluginFormats)
            {
                var plugin = plugFormat.Key;
                var format = plugFormat.Value;
                list.Add(new UdManagerFormatInfo
                (
                    displayName: format.Description
                        ?? plugin.Resolve<IUdPluginInfo>().GetDisplayName(),
                    filter: format.Filter,
                    formatIdentifier: format.FormatIdentifier,
                    plugin: plugin,
                    rawInfo: format
                ));
            }

            var pluginNotNativeFormats = from a in pluginFileQuery
                                         where !a.Value.Native && !string.IsNullOrEmpty(a.Value.Filter)
                                         select a;

            foreach (var plugFormat in pluginNotNativeFormats)
            {
                var plugin = plugFormat.Key;
                var format = plugFormat.Value;
                list.Add(new UdManagerFormatInfo
                (
                    displayName: format.Description,
                    filter: format.Filter,
                    formatIdentifier: format.FormatIdentifier,
                    plugin: plugin,
                    rawInfo: format
                ));
            }


            items = list;

        }

        /// <summary>
        /// Considers every running plugin, whatever its type, as long as it resolves an import
        /// manager. The list ends with a catch-all entry.
        /// </summary>
        internal void PrepareImportFilters()
        {
            var pluginFileFormats = plugins.Where(m =>
            {
                IUdImportManager importManager;
                return m.TryResolve(out importManager) && importManager != null;

            })
            .SelectMany(
                m => m.Resolve<IUdImportManager>().GetImportFileFilters(),
                (m, i) => new KeyValuePair<PluginData, IUdManagerFormatInfo>(m, i));

            var list = new List<UdManagerFormatInfo>();

            var pluginFileQuery = pluginFileFormats.ToArray();

            // One pattern covers the universal format and every native import format. For example,
            // native filters "*.a", "*.b" and "*.a" give "*.dtlx;*.a;*.b", because Distinct keeps
            // only the first occurrence and preserves order.
            var commonFormats = string.Join(";",
                (new[] { commonNativeFilter })
                .Concat(
                    from format in
                        from a in pluginFileQuery
                        select a.Value
                    where format.Native
                    select format.Filter
                ).Distinct().ToArray());

            list.Add(new UdManagerFormatInfo
                (
                    displayName: Properties.Resources.UniversalTemplateFormatInfo,
                    filter: commonFormats,
                    formatIdentifier: Guid.Empty,
                    plugin: null,
                    rawInfo: null
                ));

            // A non-native format with a null filter borrows a pattern. An empty-string filter
            // matches neither this query nor the later one, so such a format gets no entry.
            var pluginFormats = from a in pluginFileQuery
                                where !a.Value.Native && a.Value.Filter == null
                                select a;

            foreach (var plugFormat in pluginFormats)
            {
                var plugin = plugFormat.Key;
                var format = plugFormat.Value;

                // Builds the borrowed pattern from the common filter plus the native filters of
                // the same plugin only. A plugin with native "*.x" gives "*.dtlx;*.x", and one
                // with no native formats gives just "*.dtlx".
                var filter = string.Join(";",
                    (new[] { commonNativeFilter })
                    .Concat(
                        from q in pluginFileQuery
                        where (object)q.Key == (object)plugin && q.Value.Native
                        select q.Value.Filter
                    ).Distinct().ToArray());

                list.Add(new UdManagerFormatInfo
                (
                    displayName: format.Description,
                    filter: filter,
                    formatIdentifier: format.FormatIdentifier,
                    plugin: plugin,
                    rawInfo: format
                ));
            }

            // Non-native formats with their own filter keep it unchanged, and these entries follow
            // all the borrowed-pattern entries.
            var pluginNotNativeFormats = from a in pluginFileQuery
                                         where !a.Value.Native && !string.IsNullOrEmpty(a.Value.Filter)
                                         select a;

            foreach (var plugFormat in pluginNotNativeFormats)
            {
                var format = plugFormat.Value;
                list.Add(new UdManagerFormatInfo
                (
                    displayName: format.Description,
                    filter: format.Filter,
                    formatIdentifier: format.FormatIdentifier,
                    plugin: plugFormat.Key,
                    rawInfo: format
                ));
            }

            // Always the last entry. Its label is a literal rather than a resource string, and it
            // has no plugin and an empty identifier.
            list.Add(new UdManagerFormatInfo
            (
                displayName: "Any file",
                filter: "*.*",
                formatIdentifier: Guid.Empty,
                plugin: null,
                rawInfo: null
            )
            );
            items = list;

        }
    }
}
