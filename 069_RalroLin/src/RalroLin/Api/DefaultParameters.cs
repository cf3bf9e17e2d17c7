/*
 * Reads typed settings from one or more IUdDefaultParameters providers. Providers are queried in
 * the order they were passed, and the first one that returns a non-null, convertible value wins;
 * otherwise the property's built-in default applies. Some support flags read a boolean that
 * defaults to true, while others only check whether a related string setting is non-empty. Any
 * exception from a provider or from a conversion is swallowed, and the lookup moves on to the next
 * provider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UdPluginApi.Plugin;

namespace RalroLin.Api
{
    public class DefaultParameters
    {
        /// <summary>
        /// Read-only and null-free after construction, and the order is lookup priority.
        /// </summary>
        private readonly ICollection<IUdDefaultParameters> parameters;

        public DefaultParameters(params IUdDefaultParameters[] parameters)
        {
            // Null providers are dropped here so that the lookup loop needs no null check.
            this.parameters = Array.AsReadOnly(parameters.Where(parameter => parameter != null).ToArray());
        }

        public bool IsSerialSupported
        {
            // Boolean flags default to true, so the transport counts as supported unless some
            // provider sets it otherwise. Convert.ToBoolean accepts only "True" or "False", in any
            // case; other text throws and is skipped.
            get { return this.GetParameter(StringLookup.ResolveString(-1350921695), true); }
        }

        public bool IsModemSupported
        {
            get { return this.GetParameter(StringLookup.ResolveString(-1350921657), true); }
        }

        public bool IsTcpSupported
        {
            get { return this.GetParameter(StringLookup.ResolveString(-1350921620), true); }
        }

        public bool IsUdpSupported
        {
            get { return this.GetParameter(StringLookup.ResolveString(-1350921833), true); }
        }

        /// <summary>
        /// Uses the same key as DallatraResourcePort. Any non-empty value counts as supported, even one
        /// that does not parse as an int, in which case the port reads -1.
        /// </summary>
        public bool IsDallatraSupported
        {
            get { return !string.IsNullOrEmpty(this.GetParameter(StringLookup.ResolveString(-1350921794), string.Empty)); }
        }

        public bool IsUCx40Supported
        {
            // Supported exactly when the init string setting is non-empty.
            get { return !string.IsNullOrEmpty(UCx40InitString); }
        }

        public int DallatraResourcePort
        {
            get { return this.GetParameter(StringLookup.ResolveString(-1350921794), -1); }
        }

        public string UCx40InitString
        {
            get { return this.GetParameter(StringLookup.ResolveString(-1350921818), string.Empty); }
        }

        public int UCx40RingTime
        {
            // Numeric defaults such as 25 apply both when the key is unset and when every
            // provider's value fails to parse.
            get { return this.GetParameter(StringLookup.ResolveString(-1350921778), 25); }
        }

        public string DallatraKind
        {
            // Defaults to null rather than empty, so callers can tell an unset kind from an empty
            // one.
            get { return this.GetParameter(StringLookup.ResolveString(-1350921736), null); }
        }

        public bool IsWebSocketSupported
        {
            // Supported only when the path is neither null nor empty.
            get { return !string.IsNullOrEmpty(this.WebSocketResourcePath); }
        }

        public string WebSocketResourcePath
        {
            get { return this.GetParameter(StringLookup.ResolveString(-1350921749), null); }
        }

        public bool IsSafetelSupported
        {
            get { return !string.IsNullOrEmpty(SafetelRemoteEquipmentPresetType); }
        }

        public string SafetelRemoteEquipmentPresetType
        {
            get { return this.GetParameter(StringLookup.ResolveString(-1350921974), string.Empty); }
        }

        public int ClientTcpPort
        {
            // All three client ports fall back to 9999, so TCP, UDP send and UDP receive share a
            // default.
            get { return this.GetParameter(StringLookup.ResolveString(-1350921951), 9999); }
        }

        public string ClientTcpName
        {
            get { return this.GetParameter(StringLookup.ResolveString(-1350921909), null); }
        }

        public string ClientUdpName
        {
            get { return this.GetParameter(StringLookup.ResolveString(-1350921862), null); }
        }

        public int ClientUdpTxPort
        {
            get { return this.GetParameter(StringLookup.ResolveString(-1350921875), 9999); }
        }

        public int ClientUdpRxPort
        {
            get { return this.GetParameter(StringLookup.ResolveString(-1350922094), 9999); }
        }

        public string SerialPortBaudRate
        {
            // The default is itself a resolved string, and the value is passed through unchanged
            // rather than parsed.
            get { return this.GetParameter(StringLookup.ResolveString(-1350922053), StringLookup.ResolveString(-1350922017)); }
        }

        public int ModemRingingTime
        {
            get { return this.GetParameter(StringLookup.ResolveString(-1350922032), 14); }
        }

        public int ModemNumberOfCalls
        {
            get { return this.GetParameter(StringLookup.ResolveString(-1350921991), 1); }
        }

        public int UsbProbeDelay
        {
            get { return this.GetParameter(StringLookup.ResolveString(-1350922211), 0); }
        }

        public uint UsbCommReadInternalTimeout
        {
            // Text such as "-5" makes Convert.ToUInt32 throw OverflowException, which is caught,
            // so the next provider or 0 is used.
            get { return this.GetParameter(StringLookup.ResolveString(-1350922233), 0u); }
        }

        /// <summary>
        /// These overloads pick a converter from the default's type. A literal such as 25 binds to
        /// the int overload, and a null default binds to the string overload.
        /// </summary>
        private bool GetParameter(string name, bool @default)
        {
            return GetParameter(name, Convert.ToBoolean, @default);
        }
        private uint GetParameter(string name, uint @default)
        {
            return GetParameter(name, Convert.ToUInt32, @default);
        }

        private int GetParameter(string name, int @default)
        {
            return GetParameter(name, Convert.ToInt32, @default);
        }

        private string GetParameter(string name, string @default)
        {
            return GetParameter(name, Convert.ToString, @default);
        }

        /// <summary>
        /// For each provider in order, the indexer is read; null means unset, and the loop moves
        /// on. Otherwise the value is converted and returned. Example: provider A holds "abc" and
        /// provider B holds "5000" for a port, so A's FormatException is swallowed and 5000 is
        /// returned.
        /// </summary>
        private T GetParameter<T>(string name, Func<string, T> convert, T @default)
        {
            foreach (IUdDefaultParameters provider in parameters)
            {
                try
                {
                    string value = provider[name];
                    if (value != null)
                    {
                        // An empty string counts as set. For string settings it is returned at
                        // once, hiding later providers, while for numeric settings it throws and
                        // falls through.
                        return convert(value);
                    }
                }
                catch (Exception)
                {
                }
            }
            // Reached only when no provider yields a usable value, including when no providers
            // were given.
            return @default;
        }
    }
}
