/*
 * Keeps a panel's six connection settings as strings in one fixed array, and turns them to and
 * from a newline-separated connection string. Both constructors split the incoming text on '\n'
 * and copy it straight into the array without validation. They then replace slot 0 with the
 * connection password from the plugin settings. Later writes go through the indexer, which runs
 * the validator for that slot and throws ArgumentException when the value is rejected, so the
 * named properties and the indexer share one set of rules. ToString, which also serves as
 * ConnectionString, joins the slots back in the same order.
 */
using System;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using Classic.PanelManager;
using System.Text.RegularExpressions;

namespace ClassicPlugin
{
    public class AuthorizationConfigurationBuilder : IUdConfigurationParameters, IUdTransaction, IDisposable
    {
        private readonly IUdEnvironmentInfo environmentInfo;
        private readonly IUdSysConfig sysConfig;
        private int deviceIdentifier;
        /// <summary>
        /// Default values for slots 0 to 5, in the order the indexer and ValidValueAcceptors use.
        /// Input with fewer than six lines leaves the trailing defaults in place, and lines past
        /// the sixth are dropped.
        /// </summary>
        private readonly string[] connectionInfos = new[]
           {
            	"00000000", // connection password
				string.Empty, // multidrop address
				string.Empty, // extended address
				string.Empty, // encryption key
				string.Empty, // account code
				"00000000" // outgoing connection password
			};

        public AuthorizationConfigurationBuilder(IUdEnvironmentInfo environmentInfo, IUdSysConfig sysConfig, IUdConfigurationParameters configuration)        
        {
            this.environmentInfo = environmentInfo;
            this.sysConfig = sysConfig;

            if (configuration != null)
            {
                // Splitting on '\n' reverses ToString; at most six parts are copied, so "a\nb"
                // fills only slots 0 and 1.
                string[] splittedConnStr = configuration.ConnectionString.Split('\n');

                Array.Copy(splittedConnStr, connectionInfos, Math.Min(splittedConnStr.Length, connectionInfos.Length));

                // These assignments go through the validating setters, so an invalid account code
                // in the incoming configuration throws here, unlike the raw copy above.
                this.AccountCode = configuration.AccountCode;
                this.DeviceIdentifier = configuration.DeviceIdentifier;
            }

            // Runs last, so the password from the settings overrides whatever slot 0 received from
            // the connection string.
            this.LoadConnectionPassword();
        }

        /// <summary>
        /// sysConfig is not assigned on this path, so it is still null when LoadConnectionPassword
        /// passes it to PluginSettings.Load.
        /// </summary>
        internal AuthorizationConfigurationBuilder(IUdEnvironmentInfo environmentInfo, string connection)
        {
            this.environmentInfo = environmentInfo;

            if (connection != null)
            {
                string[] splittedConnStr = connection.Split('\n');
                Array.Copy(splittedConnStr, connectionInfos, Math.Min(splittedConnStr.Length, connectionInfos.Length));
            }

            this.LoadConnectionPassword();
        }

        /// <summary>
        /// Overwrites slot 0 without validation. Any exception from loading or from the cast is
        /// swallowed, and slot 0 keeps its previous value.
        /// </summary>
        private void LoadConnectionPassword()
        {
            try
            {
                PluginSettingsData pluginSettings = (PluginSettingsData)PluginSettings.Load(this.environmentInfo, this.sysConfig);

                this.connectionInfos[0] = pluginSettings.conectionPassword;
            }
            catch
            {
            }
        }

        #region Constants

        /// <summary>
        /// Entry i validates slot i, so both passwords use AcceptPassword. The indexer setter picks
        /// the entry by index, and an index outside 0 to 5 throws IndexOutOfRangeException.
        /// </summary>
        private static readonly Predicate<string>[] ValidValueAcceptors = new[]
           {
		        new Predicate<string>(AcceptPassword),
		        new Predicate<string>(AcceptMultidropAddress),
		        new Predicate<string>(AcceptExtendedAddress),
		        new Predicate<string>(AcceptEncryptionKey),
		        new Predicate<string>(IsValidAccountCode),
		        new Predicate<string>(AcceptPassword)
	        };

        #endregion

        #region Public interface

        public string DefaultConnectionPassword
        {
            get
            {
                // Loads the settings on every read and, unlike LoadConnectionPassword, lets any
                // failure propagate.
                return ((PluginSettingsData)PluginSettings.Load(this.environmentInfo, this.sysConfig)).conectionPassword;
            }
        }

        public string ConnectionPassword 
        {
            get
            {
                return this[0];
            }
            set
            {
                this[0] = value;
            }
        }

        public string OutgoingPassword
        {
            get
            {
                if (this.connectionInfos.Length >= 6)
                {
                    return this[5];
                }

                return this.ConnectionPassword;
            }
            set
            {
                this[5] = value;
            }
        }

        public string MultidropAddress
        {
            get
            {
                return this[1];
            }
            set
            {
                this[1] = value;
            }
        }

        public string ExtendedAddress
        {
            get
            {
                return this[2];
            }
            set
            {
                this[2] = value;
            }
        }

        public string EncryptionKey
        {
            get
            {
                return this[3];
            }
            set
            {
                this[3] = value;
            }
        }

        public string EncryptionKeyString
        {
            get
            {
                try
                {
                    // An empty key passes AcceptEncryptionKey, so this returns an empty string
                    // both for an empty key and for a malformed one.
                    if (!AuthorizationConfigurationBuilder.AcceptEncryptionKey(this.EncryptionKey) || String.IsNullOrEmpty(this.EncryptionKey))
                    {
                        return String.Empty;
                    }

                    string[] args = this.EncryptionKey.Split(' ');
                    for (int i = 0; i < args.Length; i++)
                    {
                        string s = args[i];
                        // Each hex pair becomes three decimal digits: "0A" gives "010" and "FF"
                        // gives "255", so sixteen pairs yield 48 characters. Non-hex text makes
                        // Parse throw, and the catch turns that into an ArgumentException.
                        args[i] = int.Parse(s, System.Globalization.NumberStyles.HexNumber).ToString("000");
                    }

                    return String.Join(String.Empty, args);
                }
                catch
                {
                    throw new ArgumentException(LocalizedStrings.GetStringResource22());
                }
            }
        }

        public string AccountCode
        {
            get
            {
                return this[4];
            }
            set
            {
                this[4] = value;
            }
        }

        public bool IsValid
        {
            get
            {
                // Re-checks every slot, because the constructors copy values in without
                // validation; OutgoingPassword reads slot 5.
                return
                    AcceptExtendedAddress(this.ExtendedAddress)
                    && AcceptMultidropAddress(this.MultidropAddress)
                    && AcceptPassword(this.ConnectionPassword)
                    && AcceptPassword(this.OutgoingPassword)
                    && AcceptEncryptionKey(this.EncryptionKey)
                    && IsValidAccountCode(this.AccountCode);
            }
        }

        public bool IsMultidrop
        {
            get
            {
                return this.MultidropAddress.Length > 0;
            }
        }

        /// <summary>
        /// Get or set configuration value at index.
        /// 0 = Connection password, ten letters or digits
        /// 1 = Multidrop address, 1 to 1022
        /// 2 = Extended address, 0 to 131071
        /// 3 = Encryption key, sixteen groups of two hex digits separated by spaces
        /// 4 = Account code
        /// 5 = Outgoing connection password, ten letters or digits
        /// </summary>
        public string this[int index]
        {
            get
            {
                return this.connectionInfos[index];
            }
            set
            {
                // A rejected value throws before the assignment, leaving the slot unchanged.
                if (!AuthorizationConfigurationBuilder.ValidValueAcceptors[index](value))
                {
                    throw new ArgumentException(Strings.InvalidFields);
                }
                connectionInfos[index] = value;
            }
        }

        public override string ToString()
        {
            // Joins the six slots with '\n' in index order, the layout both constructors split
            // back into slots.
            return string.Join("\n", connectionInfos);
        }

        #endregion

        #region Private methods

        public static bool AcceptPassword(string password)
        {
            if (password == null)
            {
                return false;
            }
            if (password.Length != 10)
            {
                return false;
            }
            else if (Array.Exists(password.ToCharArray(), delegate(char character) { return !((character >= '0' && character <= '9') || char.IsLetter(character) || char.IsNumber(character)); }))
            {
                return false;
            }
            return true;
        }

        public static bool AcceptMultidropAddress(string address)
        {
            return AcceptAddress(address, 1, 1022);
        }

        public static bool AcceptExtendedAddress(string address)
        {
            return AcceptAddress(address, 0, 131071);
        }

        /// <summary>
        /// An empty key is accepted and means no key, so GetEncryptionKey returns null for it.
        /// Otherwise the key needs sixteen space-separated pieces of exactly two characters each,
        /// 47 characters in all. Only the piece lengths are checked here; the hex digits are parsed
        /// later, by GetEncryptionKey and EncryptionKeyString.
        /// </summary>
        public static bool AcceptEncryptionKey(string key)
        {
            if (key == null)
            {
                return false;
            }
            if (key.Length == 0)
            {
                return true;
            }
            if (key.Length > 48)
            {
                return false;
            }

            string[] args = key.Split(' ');
            if (args.Length != 16)
            {
                return false;
            }
            if (Array.Exists(args, delegate(string arg) { return arg.Length != 2; }))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Accepts an empty value, or a dash-separated value whose first part is empty or four or
        /// six hex digits and whose second part parses to 0 to 65535. So "1A2B-100" and "-5" pass,
        /// while "1A2-100" and "1A2B" fail. Parts after the second are ignored.
        /// </summary>
        internal static bool IsValidAccountCode(string value)
        {
            if (value == String.Empty)
            {
                return true;
            }

            string[] ncodes = value.Split('-');

            if (ncodes.Length < 2)
            {
                return false;
            }
            if (ncodes[0].Length != 0 && ncodes[0].Length != 4 && ncodes[0].Length != 6)
            {
                return false;
            }

            if (!AcceptAccountCode(ncodes[0], "0123456789abcdefABCDEF"))
            {
                return false;
            }

            // Non-numeric or overflowing text returns false; null input throws on Split.
            int result;
            if (!int.TryParse(ncodes[1], out result))
            {
                return false;
            }
            return result >= 0 && result <= 65535;
        }

        /// <summary>
        /// Applies the same rules as IsValidAccountCode, with a regex that first rejects any
        /// character outside 0-9 and A-F, in either case.
        /// </summary>
        internal static bool IsValidAccountCodeStrict(string value)
        {
            if (value == String.Empty)
            {
                return true;
            }

            string[] ncodes = value.Split('-');

            if (ncodes.Length < 2)
            {
                return false;
            }
            if (ncodes[0].Length != 0 && ncodes[0].Length != 4 && ncodes[0].Length != 6)
            {
                return false;
            }

            if (Regex.IsMatch(ncodes[0], @"[^0-9A-F]", RegexOptions.IgnoreCase))
            {
                return false;
            }

            if (!AcceptAccountCode(ncodes[0], "0123456789abcdefABCDEF"))
            {
                return false;
            }

            int result;
            if (!int.TryParse(ncodes[1], out result))
            {
                return false;
            }

            return result >= 0 && result <= 65535;
        }

        /// <summary>
        /// Empty text counts as valid, and a single character missing from ValidCharacters rejects
        /// the whole value.
        /// </summary>
        private static bool AcceptAccountCode(string value, string ValidCharacters)
        {
            if (value == String.Empty)
            {
                return true;
            }
            if (value == null)
            {
                return false;
            }
            if (Array.Exists(value.ToCharArray(),
                delegate(char character)
                {
                    return ValidCharacters.IndexOf(character) < 0;
                }))
            {
                return false;
            }
            return true;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Uses the extended address when extended is true and the multidrop address otherwise. An
        /// empty slot means no address and throws NotSupportedException.
        /// </summary>
        public int GetPanelAddress(bool extended)
        {
            string address = extended ? this.ExtendedAddress : this.MultidropAddress;
            if (address.Length == 0)
            {
                throw new NotSupportedException("This object does not contain a Multidrop or Extended Address");
            }

            // Values set through the indexer already hold in-range integers, but text copied in by
            // a constructor can make int.Parse throw.
            return int.Parse(address);
        }

        /// <summary>
        /// Returns null when no key is set; otherwise converts the sixteen hex pairs to bytes, so
        /// "0A" gives 10.
        /// </summary>
        public byte[] GetEncryptionKey()
        {
            string encryptionKey = this.EncryptionKey;
            if (encryptionKey.Length == 0)
            {
                return null;
            }

            byte[] value = new byte[16];
            string[] splittedKey = encryptionKey.Split(' ');
            // Relies on the key having at least sixteen pieces, which the setter enforces. A
            // shorter key copied in by a constructor makes the index run past the split array and
            // throw.
            for (int i = 0; i < 16; i++)
            {
                value[i] = byte.Parse(splittedKey[i], System.Globalization.NumberStyles.AllowHexSpecifier, System.Globalization.CultureInfo.InvariantCulture);
            }

            return value;
        }

        #endregion

        #region Public Static

        /// <summary>
        /// Null is rejected, and an empty string means no address and passes. Anything else must
        /// parse as an int inside the inclusive range, so "1023" fails for a multidrop address (1
        /// to 1022), and a non-number or an overflow is caught and returns false.
        /// </summary>
        public static bool AcceptAddress(string address, int minimumValue, int maximumValue)
        {
            if (address == null)
            {
                return false;
            }

            if (address.Length == 0)
            {
                return true;
            }

            try
            {
                int result = int.Parse(address);
                return (result >= minimumValue && result <= maximumValue);
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion

        #region IUdConfigurationParameters Members

        string IUdConfigurationParameters.ConnectionString
        {
            // Returns the same newline-joined text the constructors split, so a builder can be
            // recreated from its own ConnectionString.
            get { return this.ToString(); }
        }

        string IUdConfigurationParameters.AccountCode
        {
            get
            {
                return this.AccountCode;
            }
            set
            {
                this.AccountCode = value;
            }
        }

        /// <summary>
        /// Stored on its own and not included in the connection string.
        /// </summary>
        public int DeviceIdentifier
        {
            get
            {
                return this.deviceIdentifier;
            }
            set
            {
                this.deviceIdentifier = value;
            }
        }
        #endregion

        #region IUdTransaction Members

        void IUdTransaction.Commit()
        {
        }

        void IUdTransaction.Rollback()
        {
        }

        #endregion

        #region IDisposable Members

        void IDisposable.Dispose()
        {
        }

        #endregion
    }
}
