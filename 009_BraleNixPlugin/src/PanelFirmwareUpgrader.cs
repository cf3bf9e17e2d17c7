/*
 * Upgrades a connected panel's firmware, then writes the stored configuration back to it through a
 * simulated device. UpgradeFirmware commits a restore point and passes UpgradeDevice as a callback
 * to the panel connection's FirmwareUpgrade. It deletes the blob named by blobId in every case.
 * UpgradeDevice loads the stored Device from that blob, starts an RFU driver host for it, and
 * registers a virtual device using BuildDeviceDescriptor's text. It then attaches a second
 * PanelConnection over a named pipe and writes the data. The blob must still exist whenever
 * FirmwareUpgrade runs the callback, because it is removed only after FirmwareUpgrade returns or
 * throws.
 */
using System;
using System.Data;
using System.Text;
using System.Threading;
using BraleNix.Panel.Connection;
using BraleNix.Utilities;
using BraleNixAPlugin.Rfu;
using BraleNixPlugin;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Utilities;
using ZalvaRel.Extensions;
using ZalvaRel.IoC;

/// <summary>
/// Upgrades the firmware of a connected panel and writes the stored configuration back afterwards.
/// </summary>
internal sealed class PanelFirmwareUpgrader
{
    private readonly IUdContext context;
    private readonly PanelConnection panelConnection;
    /// <summary>
    /// Key of the stored blob that UpgradeDevice reads the Device from and UpgradeFirmware deletes
    /// afterwards.
    /// </summary>
    private readonly int blobId;
    private readonly string firmwareVersion;
    private readonly HardwareVariant hardwareVariant;
    private readonly string firmwareImage;
    private readonly string hardwareImage;

    internal PanelFirmwareUpgrader(IUdContext context, PanelConnection panelConnection, int blobId,
        string firmwareVersion, HardwareVariant hardwareVariant, string firmwareImage, string hardwareImage)
    {
        this.context = context;
        this.panelConnection = panelConnection;
        this.blobId = blobId;
        this.firmwareVersion = firmwareVersion;
        this.hardwareVariant = hardwareVariant;
        this.firmwareImage = firmwareImage;
        this.hardwareImage = hardwareImage;
    }

    /// <summary>
    /// Creates a restore point, runs the firmware upgrade and removes the stored configuration blob.
    /// </summary>
    internal void UpgradeFirmware(IDbConnection dbConnection, IUdProgressIndicator progressIndicator)
    {
        try
        {
            // The restore point is committed before any upgrade step runs, so an interrupted
            // upgrade still leaves a recovery point.
            context.Resolve<IUdContextBackup>().RestorePoint(ResourceStrings.LocalizedText16()).Commit();
            panelConnection.FirmwareUpgrade(dbConnection, progressIndicator,
                (reportProgress, onData) => UpgradeDevice(dbConnection, progressIndicator, reportProgress, onData),
                firmwareImage, hardwareImage);
        }
        finally
        {
            // Runs after both success and failure, so the stored blob never outlives one call to
            // UpgradeFirmware.
            BlobStorage.DeleteBlob(dbConnection, blobId);
        }
    }

    /// <summary>
    /// The reportProgress delegate is wrapped into the progress indicator used for the write. The
    /// onData delegate is handed to the driver host only after the write session ends.
    /// </summary>
    private void UpgradeDevice(IDbConnection dbConnection, IUdProgressIndicator progressIndicator,
        Action<int> reportProgress, Action<int, int, byte[]> onData)
    {
        PanelModelData modelData = PanelModelData.ValueOf(panelConnection.Info.Model);
        IUdFailureLog failureLog = context.Resolve<IUdFailureLog>();
        Device device = BlobStorage.ReadEntry(failureLog, dbConnection, blobId);
        // The hardware class combines the RFU variant the model reports for the target firmware
        // version with this upgrader's hardware variant.
        HardwareClass hardwareClass = FormatSerializer.ResolveVariant(modelData.GetRfuVariant(firmwareVersion), hardwareVariant);
        string driver = modelData.GetRfuDriver(firmwareVersion);
        ProtocolVersion protocol = new PanelVersion(firmwareVersion).Protocol;

        using (var driverHost = new RfuDriverHost(failureLog, hardwareClass, driver))
        {
            // The host must be started with the Device before the channel name and endpoints are
            // used below.
            driverHost.Start(device);
            string channelName = RfuDriverHost.AllocateChannelName();
            // Extended data goes into the descriptor only when the firmware's protocol value is
            // 4008 or higher, for example 4008 but not 4007.
            string descriptor = BuildDeviceDescriptor(channelName, panelConnection.Info.Model, (int)protocol >= 4008);

            // The registration and the connection live only inside this using block. Both are
            // disposed before driverHost.Complete runs.
            using (new VirtualDeviceRegistration(driverHost.GetLocalEndpoint(), driverHost.GetRemoteEndpoint(),
                descriptor, StringDecoder.Decode(-721627503), 30000))
            using (var connection = new PanelConnection(failureLog,
                context.Resolve<IValueTranslator>(),
                context.Resolve<IUdPocketCipher>(),
                context.Resolve<IUdContextInfo>().DeviceIdentifier,
                new PanelEventHandler(context)))
            {
                var channel = new NamedPipeChannel();
                try
                {
                    channel.Connect(channelName);
                    connection.BindConnection(channel);
                    // Prepares the simulator with the live panel's custom identifier and the
                    // configured password and PIN.
                    connection.PrepareDeviceSimulator(GetCustomIdentifier(), GetCredentials());

                    // The accept callback only signals this event, so the wait below turns the
                    // asynchronous accept into a blocking step with a timeout.
                    var connectionReady = new ManualResetEvent(false);
                    connection.BeginAcceptConnection(
                        ConfigSettings.GetInt32(StringDecoder.Decode(-721627463), 20000),
                        ConfigSettings.GetInt32(StringDecoder.Decode(-721627438), 0),
                        (PanelConnection.ConnectionFlags)2,
                        data => { },
                        result => connectionReady.Set(),
                        null);

                    // Uses the configured wait, 30000 ms by default. If the callback has not fired
                    // by then, the step fails with a TimeoutException.
                    if (!connectionReady.WaitOne(ConfigSettings.GetInt32(StringDecoder.Decode(-721627417), 30000)))
                        throw new TimeoutException(StringDecoder.Decode(-721628865));

                    _ = connection.Info;
                    connection.UpdateDeviceSimulator((System.Data.Common.DbConnection)dbConnection);
                    // The progress wrapper forwards progress from the configuration write to both
                    // the caller's indicator and the upgrade's reportProgress delegate.
                    connection.SelectedWrite(dbConnection,
                        new RfuProgressIndicator(progressIndicator, reportProgress, context),
                        true, true, false, false);
                }
                catch (Exception ex)
                {
                    if (failureLog.LogOn)
                        failureLog.Write(string.Format(StringDecoder.Decode(-721628837),
                            dbConnection.ConnectionString, progressIndicator,
                            reportProgress.Method.Name, onData.Method.Name, ex));
                    // Rethrows with the same message and keeps the original exception as the inner
                    // exception.
                    throw new Exception(ex.Message, ex);
                }
                finally
                {
                    // The pipe is disconnected whether the write succeeded, timed out or failed.
                    channel.Disconnect();
                }
            }

            // Reached only if the write block did not throw. It hands onData to the host after the
            // simulated session has been torn down.
            driverHost.Complete(onData);
        }
    }

    private string GetCustomIdentifier()
    {
        return panelConnection.Info.CustomIdentifier;
    }

    private string[] GetCredentials()
    {
        var parameters = new ConfigurationParameters(context.Resolve<IUdConnection>().Parameters);
        // The order is fixed: password first, then PIN, as passed to PrepareDeviceSimulator.
        return new[] { parameters.GetPassword(), parameters.GetPin() };
    }

    /// <summary>
    /// Builds a single line. It starts with the channel name and model, then adds each optional
    /// column of the device's database row only when that column is not null.
    /// </summary>
    private string BuildDeviceDescriptor(string channelName, string model, bool includeExtendedData)
    {
        var builder = new StringBuilder();
        builder.AppendFormat(StringDecoder.Decode(-721628758), channelName, model);

        using (IDbConnection connection = context.Resolve<IUdDbConnectionFactory>().CreateConnection())
        using (IDbCommand command = connection.CreateCommand())
        {
            command.CommandText = StringDecoder.Decode(-721628719);
            command.AddParameter(StringDecoder.Decode(-721622649), DbType.Int32).Value =
                context.Resolve<IUdContextInfo>().DeviceIdentifier;

            using (IDataReader reader = command.ExecuteReader())
            {
                // Only the first row is used, and having no row is an error.
                if (!reader.Read())
                    throw new InvalidOperationException(StringDecoder.Decode(-721629080));

                int ordinal = reader.GetOrdinal(StringDecoder.Decode(-721629003));
                if (!reader.IsDBNull(ordinal))
                {
                    // Stored text is converted from the URL-safe Base64 alphabet to standard
                    // Base64. Its bytes are then written as hex pairs joined by dots, for example
                    // bytes 0x0A and 0xFF become "0A.FF".
                    string identifier = BitConverter.ToString(Convert.FromBase64String(
                        reader.GetString(ordinal).Replace('-', '+').Replace('_', '/'))).Replace('-', '.');
                    builder.Append(' ').Append(identifier);
                }

                ordinal = reader.GetOrdinal(StringDecoder.Decode(-721629017));
                if (!reader.IsDBNull(ordinal))
                    builder.AppendFormat(StringDecoder.Decode(-721628976), reader.GetInt32(ordinal));

                ordinal = reader.GetOrdinal(StringDecoder.Decode(-721628991));
                if (!reader.IsDBNull(ordinal))
                {
                    var address = new byte[6];
                    // Reads up to six bytes. If fewer are stored, the remaining positions stay
                    // zero.
                    reader.GetBytes(ordinal, 0L, address, 0, address.Length);
                    // The six bytes become six two-digit hex pairs joined by colons.
                    string macAddress = BitConverter.ToString(address).Replace('-', ':');
                    builder.Append(' ').Append(macAddress);
                }

                ordinal = reader.GetOrdinal(StringDecoder.Decode(-721628947));
                if (!reader.IsDBNull(ordinal))
                    builder.AppendFormat(StringDecoder.Decode(-721628388), reader.GetInt32(ordinal));

                ordinal = reader.GetOrdinal(StringDecoder.Decode(-721628402));
                if (!reader.IsDBNull(ordinal))
                    builder.AppendFormat(StringDecoder.Decode(-721628358), reader.GetInt32(ordinal));

                ordinal = reader.GetOrdinal(StringDecoder.Decode(-721628380));
                if (!reader.IsDBNull(ordinal))
                    builder.AppendFormat(StringDecoder.Decode(-721628336), reader.GetInt32(ordinal));

                ordinal = reader.GetOrdinal(StringDecoder.Decode(-721628350));
                // Appended only when this column has a value and includeExtendedData is true.
                if (!reader.IsDBNull(ordinal) && includeExtendedData)
                    builder.AppendFormat(StringDecoder.Decode(-721628301), reader.GetInt32(ordinal));
            }
        }

        return builder.ToString();
    }
}
