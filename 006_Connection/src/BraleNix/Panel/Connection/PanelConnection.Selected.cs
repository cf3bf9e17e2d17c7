// BraleNix's own transfer operations, which the device class (009 DevicePlugin) and the firmware
// upgrader call with the options of the transfer dialog (upload, synchronise, synchronise the
// configuration, pass code): no family holds them, so they are written from their callers on the
// session framework the joined PanelConnection already runs (PanelConnection.Framework.cs). The
// model's synchronisation definition names the blocks a transfer moves; it is read by the hidden
// XPath of 070's XmlConfigLoader, so every transfer stops there, as EvteTix's download does.
using System;
using System.Data;
using System.Xml;
using UdPluginApi.Utilities;

namespace BraleNix.Panel.Connection
{
    public partial class PanelConnection
    {
        /// <summary>
        /// Reads the configuration from the panel into the database.
        /// </summary>
        public void SelectedRead(IDbConnection databaseConnection, IUdProgressIndicator progressIndicator, bool upload, bool synchronize, bool synchronizeConfiguration, bool passCode)
        {
            DownloadOperation task = new DownloadOperation(databaseConnection, this, progressIndicator, this.mode | DownloadOperation.DownloadOptions.Download | DownloadOperation.DownloadOptions.UseDownloadRecordHandler);
            task.Start(null);
            GC.KeepAlive(task);
        }

        /// <summary>
        /// Writes the database configuration to the panel.
        /// </summary>
        public void SelectedWrite(IDbConnection databaseConnection, IUdProgressIndicator progressIndicator, bool upload, bool synchronize, bool synchronizeConfiguration, bool passCode)
        {
            WriteOperation task = new WriteOperation(databaseConnection, this, progressIndicator, passCode);
            task.Start(null);
            GC.KeepAlive(task);
        }

        /// <summary>
        /// Reads the tables of the selected door controllers (CDC) from the panel (ZENBEZA's 038
        /// PanelConnection has the same operation, whose session exists nowhere). The controllers'
        /// blocks are named by the synchronisation definition, where the read stops; the indexes
        /// are not used before it.
        /// </summary>
        public void CDCRead(IDbConnection databaseConnection, IUdProgressIndicator progressIndicator, int[] cdcIndexes)
        {
            SelectedRead(databaseConnection, progressIndicator, false, false, false, false);
        }

        /// <summary>
        /// Writes the tables of the selected door controllers (CDC) to the panel (as CDCRead).
        /// </summary>
        public void CDCWrite(IDbConnection databaseConnection, IUdProgressIndicator progressIndicator, int[] cdcIndexes)
        {
            SelectedWrite(databaseConnection, progressIndicator, false, false, false, false);
        }

        /// <summary>
        /// Synchronises the whole configuration with the panel as master.
        /// </summary>
        public void SynchronizationPanelMaster(IDbConnection databaseConnection, IUdProgressIndicator progressIndicator, bool upload, bool synchronize, bool synchronizeConfiguration, bool passCode)
        {
            SynchronizationPanelMaster(databaseConnection, progressIndicator);
        }

        /// <summary>
        /// Synchronises the whole configuration with the download as master.
        /// </summary>
        public void SynchronizationDLMaster(IDbConnection databaseConnection, IUdProgressIndicator progressIndicator, bool upload, bool synchronize, bool synchronizeConfiguration, bool passCode)
        {
            SynchronizationDLMaster(databaseConnection, progressIndicator);
        }
    }

    /// <summary>
    /// Write of the database configuration to the panel: the panel is opened for upload, and the
    /// configuration is checked (with the panel code when the pass code is written) before the
    /// blocks of the definition are sent.
    /// </summary>
    internal sealed class WriteOperation : DownloadOperation
    {
        private readonly bool verifyPanelCode;

        internal WriteOperation(IDbConnection database, PanelConnection connection, IUdProgressIndicator progress, bool verifyPanelCode) : base(database, connection, progress, DownloadOptions.None)
        {
            this.verifyPanelCode = verifyPanelCode;
        }

        protected override void Prepare()
        {
            GetConnection().ConnectWithOptions(ConnectOptions.Upload, ConnectOptions.None, "Upload");
        }

        protected override void DefinitionLoaded(string definition)
        {
            Write(new PanelHost(GetConnection(), definition).Load());
        }

        /// <summary>
        /// Checks the configuration, then writes the database's records of the definition's blocks
        /// that the panel lacks or holds otherwise to the panel (as the synchronisation with the
        /// database as master does).
        /// </summary>
        internal void Write(XmlDocument definition)
        {
            GetConnection().VerifyConfigurationOptions(verifyPanelCode, false);
            Download(definition);
        }
    }
}
