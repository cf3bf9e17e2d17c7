/*
 * Turns a loaded plug-in's data into an IBackupProvider. The constructor copies the class GUID,
 * identifier and context, and loads the backup template from the plug-in's version, assembly name
 * and manifest. Each OpenConnection call goes through the shared database provider with the stored
 * context.
 */
using System;
using System.Data;
using RalroLin.Api;
using ZalvaRel;

namespace DbBackup
{
    internal class PluginBackupProvider : IBackupProvider
    {
        private readonly IBackupDbProvider dbProvider;
        private readonly Guid identity;
        private readonly int localId;
        private readonly string context;
 
        private readonly IBackupTemplate backupTemplate;

        internal PluginBackupProvider(IBackupDbProvider dbProvider, PluginDataLoader pluginDataLoader)
        {
            this.dbProvider = dbProvider;

            identity = pluginDataLoader.Class;
            localId = pluginDataLoader.Identifier;
            context = pluginDataLoader.Context;
            // Program.BackupProviders keeps this provider only when the template loaded here is
            // not null.
            backupTemplate = BackupTemplate.LoadPluginTemplate(pluginDataLoader.Version, pluginDataLoader.AssemblyName, pluginDataLoader.DbBackupManifest);
        }

        Guid IBackupProvider.Identity => identity;
        int IBackupProvider.LocalId => localId;
        IBackupTemplate IBackupProvider.BackupTemplate => backupTemplate;
        IDbConnection IBackupProvider.OpenConnection() => dbProvider.GetDbConnection(context);
    }
}
