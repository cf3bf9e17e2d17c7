/*
 * Discovers a panel over a communication channel in two stages. Initialize reads the device serial
 * numbers and device type and derives a key pair from them. Finalize passes a supplied key pair to
 * the serial-number load, then reads the controller mode and version and packs them into
 * DeviceDiscoveryData. Each stage runs its reads on a background task over a new AtsCDCPanel
 * wrapped around the given channel. Static helpers try login values in a fixed order and read the
 * mode and password properties asynchronously, while CreateProbe picks the concrete subclass.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Ace;
using Ace.Ats;
using SYTELOR.Utilities;
using ZalvaRel.Extensions;

namespace SYTELOR.Panel.Connection.Probe
{
    public abstract class ProbePanel
    {
        private readonly IProbeSettings probeSettings;

        protected ProbePanel(IProbeSettings settings)
        {
            probeSettings = settings;
        }

        /// <summary>
        /// Each subclass supplies its own AtsCDCPanel; Initialize and Finalize build their own
        /// instead.
        /// </summary>
        internal abstract AtsCDCPanel GetAtsPanel();

        internal IProbeSettings GetSettings()
        {
            return probeSettings;
        }

        /// <summary>
        /// True selects ProbeMemoryPanel and false selects CdcProbePanel; both receive the same
        /// settings.
        /// </summary>
        public static ProbePanel CreateProbe(bool serial, IProbeSettings settings)
        {
            return serial ? (ProbePanel)new ProbeMemoryPanel(settings) : new CdcProbePanel(settings);
        }

        /// <summary>
        /// The reads run synchronously inside StartNew, so a read failure surfaces as a faulted
        /// task, not as an exception thrown from this call.
        /// </summary>
        public Task<KeyValuePair<byte[], byte[]>> Initialize(ICommunicationChannel communicationChannel)
        {
            // Create the panel connection
            AtsCDCPanel panel = new AtsCDCPanel(communicationChannel);

            // Send the Probe messages
            return Task.Factory.StartNew(() =>
            {
                // Get serial devices for key derrivation
                string serialNumbers = PanelCommon.ReadDevicesSerialNumbers(probeSettings.Factory, panel);
                // Get device type to pad serial numbers if it is a new Pronic
                char deviceType = PanelCommon.ReadDeviceType(probeSettings.Factory, panel);
                // Derrive key with digits corresponding to the layout of a real serial
                return HashUtilities.DeriveKeyPair(HashUtilities.PadDigits(serialNumbers, deviceType));
            });
        }

        /// <summary>
        /// Reads run in order on one background task: the serial-number load with the supplied key
        /// pair first, then mode, password and version. The loaded serial number is what
        /// BuildDiscoveryData receives as its last argument.
        /// </summary>
        public Task<DeviceDiscoveryData> Finalize(ICommunicationChannel communicationChannel, KeyValuePair<byte[], byte[]> probeData)
        {
            // Create the panel connection
            AtsCDCPanel panel = new AtsCDCPanel(communicationChannel);

            return Task.Factory.StartNew(() =>
            {
                // Seed the communications token with loader version or serial number if loaded
                string serialNumber = PanelCommon.LoadPanelSerialNumber(probeSettings.Factory, panel, probeData);

                // Read the controller mode
                char controllerMode = PanelCommon.ReadControllerMode(probeSettings.Factory, panel);

                // Read the panel communication password
                string password = PanelCommon.ReadControllerPassword(probeSettings.Factory, panel);

                // Read device version
                return BuildDiscoveryData(
                    PanelCommon.ReadDeviceVersion(probeSettings.Factory, panel), 
                    controllerMode, 
                    serialNumber);
            });
        }

        /// <summary>
        /// Tries login values in turn on one reused Login request, overwriting NODE_ADDRESS each
        /// time. It returns the value that got a reply, or null when none did. The order is the
        /// supplied address if not blank, then BestPassword, then AltPassword, the last only when
        /// the BestPassword send timed out.
        /// </summary>
        internal static async Task<string> ProbePasswordsAsync(AtsCDCPanel channel, IProbeSettings probeSettings, string address, Action logTimeout)
        {
            // Send the Probe messages
            IMessage request = probeSettings.Factory.CreateMessage(PropertyId.Login);

            if (!string.IsNullOrWhiteSpace(address))
            {
                request.SetProperty(PropertyId.NODE_ADDRESS, 0, address);
                try
                {
                    // Use the supplied node address
                    await channel.SendAsync(request, probeSettings.Timeout, probeSettings.Retries);
                    return address;
                }
                catch (Exception)
                {
                    // Any failure with the supplied address is reported through logTimeout, if one
                    // is given, and the defaults are then tried.
                    logTimeout?.Invoke();
                }
            }

            // Use the default address
            try
            {
                request.SetProperty(PropertyId.NODE_ADDRESS, 0, probeSettings.BestPassword);
                await channel.SendAsync(request, probeSettings.Timeout, probeSettings.Retries);

                // A null BestPassword that still got a reply comes back as an empty string, so
                // null stays reserved for failure.
                return probeSettings.BestPassword ?? string.Empty;
            }
            catch (TimeoutException)
            {
                // With no alternative configured, a timeout ends the probe as a failure.
                if (string.IsNullOrEmpty(probeSettings.AltPassword))
                {
                    return null;
                }

                request.SetProperty(PropertyId.NODE_ADDRESS, 0, probeSettings.AltPassword);
                try
                {
                    await channel.SendAsync(request, probeSettings.Timeout, probeSettings.Retries);
                    return probeSettings.AltPassword ?? string.Empty;
                }
                catch (Exception)
                {
                    return null;
                }
            }
            catch (Exception)
            {
                // A failure other than a timeout on the default attempt skips AltPassword
                // entirely.
                return null;
            }
        }

        /// <summary>
        /// Send failures propagate to the caller; only a reply of the wrong kind, or a non-Ok
        /// status, is turned into a value.
        /// </summary>
        internal static async Task<char> ReadModeAsync(AtsCDCPanel channel, IProbeSettings probeSettings)
        {
            // Read the panel mode
            IMessage response = await channel.SendAsync(probeSettings.Factory.CreateMessage(PropertyId.FACTORY_CONTROLLER_MODE), probeSettings.Timeout, probeSettings.Retries);
            // A null or mismatched reply and a non-Ok status both yield '\0'. Otherwise the
            // integer is offset from '0', so 3 becomes '3', and only 0 to 9 map to digit
            // characters.
            return response?.Info?.Id == PropertyId.FACTORY_CONTROLLER_MODE
                ? (char)(response.GetPropertyStatus(PropertyId.FACTORY_CONTROLLER_MODE, 0) == PropertyStatus.Ok ? 48 + (int)response.GetProperty(PropertyId.FACTORY_CONTROLLER_MODE, 0, typeof(int)) : 0)
                : '\0';
        }

        internal static async Task<string> ReadNameAsync(AtsCDCPanel channel, IProbeSettings probeSettings)
        {
            // Yields null for a missing or mismatched reply or a non-Ok status; send failures
            // still propagate.
            IMessage response = await channel.SendAsync(probeSettings.Factory.CreateMessage(PropertyId.FACTORY_CONTROLLER_PASSWORD), probeSettings.Timeout, probeSettings.Retries);
            return response?.Info?.Id == PropertyId.FACTORY_CONTROLLER_PASSWORD 
                && response.GetPropertyStatus(PropertyId.FACTORY_CONTROLLER_PASSWORD, 0) == PropertyStatus.Ok 
                ? (string)response.GetProperty(PropertyId.FACTORY_CONTROLLER_PASSWORD, 0, typeof(string)) 
                : null;
        }

        /// <summary>
        /// Pulls the version text, serial number and node type from element 0 of the reply, and the
        /// third argument becomes the result's Name. The properties are cast directly, so the reply
        /// is expected to carry all three.
        /// </summary>
        private static DeviceDiscoveryData BuildDiscoveryData(IMessage message, char mode, string password)
        {
            string version = (string)message.GetProperty(PropertyId.VersionName, 0, typeof(string));
            string serialNumber = (string)message.GetProperty(PropertyId.UNIT_SERIAL_NUMBER, 0, typeof(string));
            int deviceType = (int)message.GetProperty(PropertyId.CURRENT_NODE_TYPE, 0, typeof(int));

            // Parsing the version here also fixes the panel model, through DeviceDiscoveryData's
            // major-number check.
            PanelVersion panelVersion = new PanelVersion(version);

            return new DeviceDiscoveryData(deviceType, panelVersion, serialNumber, mode, password);
        }
    }
}
