/*
 * Holds the plugin's user settings. The two report folders are serialized by XmlSerializer to
 * settings.xml in the environment's settings location. The connection password is excluded from
 * that file and kept in IUdSysConfig under "CC" as AES-encrypted Base64. Load deserializes the
 * file when it can and always overlays the password from sysConfig. Save validates first and
 * stores the password before writing the XML. The nested Loc attributes map resource keys to
 * localized captions for a property grid.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Windows.Forms.Design;
using System.Security.Cryptography;
using System.Text;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;

namespace SYTELOR.PanelManager
{
    [Serializable]
    public class PluginSettings : IPluginSettingsData
    {
        [Editor(typeof(FolderNameEditor), typeof(UITypeEditor))]
        [XmlElement(ElementName = "xmlReportsLocation")]
        [LocDisplayName("settingsXmlLocation")]
        [LocCategory("settingsReports")]
        public string xmlReportsLocation {
            // Unlike htmlReportsLocation, this accepts null or empty values as given; Validate
            // later rejects a folder that does not exist.
            get { return _xmlReportsLocation; }
            set { _xmlReportsLocation = value; }
        }
        private string _xmlReportsLocation = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        [LocDisplayName("settingsHtmlLocation")]
        [Editor(typeof(FolderNameEditor), typeof(UITypeEditor))]
        [LocCategory("settingsReports")]
        public string htmlReportsLocation
        {
            get
            {
                // Null or empty values are replaced by the Personal folder on both get and set, so
                // this never returns an empty path. It has no XmlElement attribute, so it is
                // serialized under its property name.
                if (!string.IsNullOrEmpty(_htmlReportsLocation))
                    return _htmlReportsLocation;
                return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            set { _htmlReportsLocation = !string.IsNullOrEmpty(value) ? value : Environment.GetFolderPath(Environment.SpecialFolder.Personal); }
        }
        private string _htmlReportsLocation = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        /// <summary>
        /// Used for empty input, a missing stored value and any decryption failure.
        /// </summary>
        private static readonly string DefaultConectionPassword = StringDecoder.GetString(265205827);

        [LocDisplayName("settingsCPPasswd")]
        [XmlIgnore]
        [LocCategory("settingsCP")]
        public string conectionPassword
        {
            // Excluded from settings.xml; it is persisted only through StoreUnsavedData and
            // LoadUnsavedData.
            get
            {
                if (!string.IsNullOrEmpty(_conectionPassword))
                    return _conectionPassword;
                return DefaultConectionPassword;
            }
            set { _conectionPassword = !string.IsNullOrEmpty(value) ? value : DefaultConectionPassword; }
        }
        private string _conectionPassword = DefaultConectionPassword;

        public PluginSettings() { }
        private static string GetSettingsFilename(IUdEnvironmentInfo sysConfig)
        { return Path.Combine(sysConfig.SettingsLocation, "settings.xml"); }

        public static object Load(IUdEnvironmentInfo environmentInfo, IUdSysConfig sysConfig)
        {
            // A missing file or one XmlSerializer cannot read gives default settings. Exceptions
            // thrown while deserializing a readable file propagate.
            if (File.Exists(GetSettingsFilename(environmentInfo)))
            {
                using (var reader = new XmlTextReader(GetSettingsFilename(environmentInfo)))
                {
                    var xml = new XmlSerializer(typeof(PluginSettings));
                    if (xml.CanDeserialize(reader))
                    {
                        var settings = (PluginSettings)xml.Deserialize(reader);
                        // Runs on both paths, so the password always comes from sysConfig and
                        // never from the XML.
                        LoadUnsavedData(sysConfig, settings);
                        return settings;
                    }    
                }
            }
            var def = new PluginSettings();
            LoadUnsavedData(sysConfig, def);
            return def;
        }

        public static void Save(IUdEnvironmentInfo environmentInfo, IUdSysConfig sysConfig, object settings)
        {
            // Validate either returns true or throws FormatException, so invalid settings surface
            // as an exception before the file is opened.
            if (!((PluginSettings)settings).Validate())
                return;
            using (var writer = new StreamWriter(GetSettingsFilename(environmentInfo)))
            {
                ((PluginSettings)settings).StoreUnsavedData(sysConfig);
                var xml = new XmlSerializer(typeof(PluginSettings));
                xml.Serialize(writer, (PluginSettings)settings);
            }
        }
        public bool Validate()
        {
            // Checked in order: XML folder, HTML folder, then password. The first failure throws.
            if (!Directory.Exists(xmlReportsLocation))
                throw new FormatException(ResourceStrings.GetPromptText() + Environment.NewLine + StringDecoder.GetString(265204076) + xmlReportsLocation + StringDecoder.GetString(265204372));
            if (!Directory.Exists(htmlReportsLocation))
                throw new FormatException(ResourceStrings.GetPromptText() + Environment.NewLine + StringDecoder.GetString(265204076) + htmlReportsLocation + StringDecoder.GetString(265204372));
            if (!IsNumberistas(conectionPassword))
                throw new FormatException(ResourceStrings.GetButtonText());
            return true;
        }

        /// <summary>
        /// Requires exactly 10 characters, each from '0' to '9'. For example, "0123456789" passes,
        /// "012345678" fails on length, and "01234x6789" fails on the 'x'.
        /// </summary>
        private static bool IsNumberistas(string password)
        {
            // Must be NOT NULL
            if (password == null)
                return false;

            // Must be 10 characters
            if (password.Length != 10)
                return false;

            // Must contain digits only
            if (Array.Exists(password.ToCharArray(), x => !(x.Equals('1') || x.Equals('2') || x.Equals('3') || x.Equals('4') || x.Equals('5') | x.Equals('6') || x.Equals('7') || x.Equals('8') || x.Equals('9') || x.Equals('0'))))
                return false;
            // Passed all criteria
            return true;
        }

        /// <summary>
        /// Encrypts the backing field, which the property setter keeps non-empty.
        /// </summary>
        private void StoreUnsavedData(IUdSysConfig sysConfig) { sysConfig.SetString("CC", EncryptString(_conectionPassword)); }
        private static void LoadUnsavedData(IUdSysConfig sysConfig, PluginSettings settings)
        {
            var encData = sysConfig.GetString("CC");
            // An empty stored value gives the default. Otherwise DecryptString falls back to the
            // default on any failure, and the setter replaces an empty result with it too.
            settings.conectionPassword = string.IsNullOrEmpty(encData) ? DefaultConectionPassword : settings.DecryptString(encData);
        }
        private Aes GetDefaultAes()
        {
            // ECB mode uses no IV, so the ciphertext depends only on key and plaintext and
            // DecryptString needs no stored IV. The key's ASCII bytes must form a valid AES key
            // length, or setting Key throws.
            var sEncKey = new AesCryptoServiceProvider()
            {
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7,
                Key = Encoding.ASCII.GetBytes(StringDecoder.GetString(265204352))
            };
            return sEncKey;
        }
        /// <summary>
        /// ASCII-encodes the text, encrypts it and returns Base64. A 10-digit password pads to one
        /// 16-byte block, giving 24 Base64 characters. Any failure is replaced by a generic
        /// Exception with a resource message, and the original exception is dropped.
        /// </summary>
        private string EncryptString(string plainData)
        {
            // Same key must be used in encryption and decryption  
            try
            {
                using (var Aes = GetDefaultAes())
                {
                    // Encrypt string  
                    Aes.GenerateIV();
                    using (var encryptor = Aes.CreateEncryptor())
                    {
                        var bytesIn = Encoding.ASCII.GetBytes(plainData);
                        return Convert.ToBase64String(encryptor.TransformFinalBlock(bytesIn, 0, bytesIn.Length));
                    }
                }
            }
            catch
            {
                throw new Exception(ResourceStrings.GetUnknownErrorMessage());
            }
        }
        private string DecryptString(string encryptedData)
        {
            string ret;
            try
            {
                using (var Aes = GetDefaultAes())
                {
                    // Decrypt string using Aes
                    using (var decryptor = Aes.CreateDecryptor())
                    {
                        // '+' is a Base64 character, so spaces are turned back into '+' in case a
                        // stored value's plus signs were changed into spaces.
                        var bytesIn = Convert.FromBase64String(encryptedData.Replace(' ', '+')); //fix data, to correctly read the password
                        var bytesOut = decryptor.TransformFinalBlock(bytesIn, 0, bytesIn.Length);
                        ret = Encoding.ASCII.GetString(bytesOut);
                    }
                }
            }
            catch
            {
                // Bad Base64, wrong padding or any other failure yields the default password
                // instead of an exception.
                ret = DefaultConectionPassword;
            }
            return ret;
        }
        /// <summary>
        /// Maps the five resource keys used by the attributes below to localized text; any other
        /// key is returned unchanged.
        /// </summary>
        private static string LocString(string str)
        {
            switch (str)
            {
                case "settingsCP":
                    return ResourceStrings.GetFooterText();
                case "settingsReports":
                    return ResourceStrings.GetWarningText();
                case "settingsHtmlLocation":
                    return ResourceStrings.GetHeaderText();
                case "settingsXmlLocation":
                    return ResourceStrings.GetCancelCaption();
                case "settingsCPPasswd":
                    return ResourceStrings.GetOkCaption();
                default:
                    return str;
            }
        }
        [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
        public class LocCategoryAttribute : CategoryAttribute
        { public LocCategoryAttribute(string resourceName) : base(resourceName) { }
            /// <summary>
            /// CategoryAttribute calls this when its Category is first read, so the text is
            /// localized when the grid asks for it, not when the attribute is constructed.
            /// </summary>
            protected override string GetLocalizedString(string value)
            { return LocString(value); }
        }
        public class LocDisplayNameAttribute : DisplayNameAttribute
        {
            private readonly string _resourceName;
            public LocDisplayNameAttribute(string resourceName)
            { _resourceName = resourceName; }

            /// <summary>
            /// Resolved through LocString on every read, with nothing cached.
            /// </summary>
            public override string DisplayName
            { get { return LocString(_resourceName); }}
        }
    }
}
