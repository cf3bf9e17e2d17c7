/*
 * Holds the plugin settings: two report folders edited in a property grid and a connection
 * password. The html folder and the password fall back to the Personal folder and the built-in
 * default when given null or empty text. Save persists only the password, AES-encrypted and
 * Base64-encoded, in the system config. Load reads it back and uses the default when the entry is
 * empty or cannot be decrypted. Validate checks the folders and the password format and throws a
 * localized FormatException on the first failure.
 */
using Classic.Config;
using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;

namespace Classic.PanelManager
{
    public class PluginSettingsData : IPluginSettingsData
    {
        /// <summary>
        /// Under XmlSerializer, the public backing fields are ignored so that only the properties
        /// are serialized. Both folders start at the user's Personal folder.
        /// </summary>
        [XmlIgnore]
        public string _xmlReportsLocation = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        [XmlIgnore]
        public string _htmlReportsLocation = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        /// <summary>
        /// Kept out of XML serialization; the password is persisted only through Save and Load.
        /// </summary>
        [XmlIgnore]
        private string conectionPasswordLocal = ConectionPasswordDefault;

        /// <summary>
        /// Validate exempts this exact value from the PasswordValid format check.
        /// </summary>
        [XmlIgnore]
        public static readonly string ConectionPasswordDefault = "!WtBkKx8#l";

        /// <summary>
        /// Unlike htmlReportsLocation, this accessor stores and returns values as given, including
        /// null or empty.
        /// </summary>
        [LocCategory("settingsReports")]
        [LocDisplayName("settingsXmlLocation")]
        [Editor(typeof(System.Windows.Forms.Design.FolderNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [XmlElement(ElementName = "xmlReportsLocation")]
        public string xmlReportsLocation { get => _xmlReportsLocation; set => _xmlReportsLocation = value; }

        [LocCategory("settingsReports")]
        [LocDisplayName("settingsHtmlLocation")]
        [Editor(typeof(System.Windows.Forms.Design.FolderNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string htmlReportsLocation
        {
            get
            {
                // Null or empty is reported as the Personal folder, so readers never see an empty
                // path.
                if (string.IsNullOrEmpty(_htmlReportsLocation))
                    return Environment.GetFolderPath(Environment.SpecialFolder.Personal);

                return _htmlReportsLocation;
            }
            set
            {
                if (!string.IsNullOrEmpty(value))
                    _htmlReportsLocation = value;
                else
                    _htmlReportsLocation = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
        }

        /// <summary>
        /// Both the getter and the setter map null or empty to the default, so this property never
        /// yields an empty password.
        /// </summary>
        [LocCategory("settingsCP")]
        [LocDisplayName("settingsCPPasswd")]
        [XmlIgnore]
        public string conectionPassword
        {
            get
            {
                if (string.IsNullOrEmpty(conectionPasswordLocal))
                    return ConectionPasswordDefault;

                return conectionPasswordLocal;
            }
            set
            {
                if (!string.IsNullOrEmpty(value))
                    conectionPasswordLocal = value;
                else
                    conectionPasswordLocal = ConectionPasswordDefault;
            }
        }

        /// <summary>
        /// Accepts exactly 10 characters, each of which Uri.EscapeDataString leaves unchanged:
        /// ASCII letters, digits and "-._~". For example, "abc-DEF_12" passes, while "abc def123"
        /// fails because a space escapes to "%20". Null returns false.
        /// </summary>
        public bool PasswordValid(string password)
        {
            if (password == null)
                return false;

            if (password.Length != 10)
                return false;

            if (Array.Exists(password.ToCharArray(), c => Uri.EscapeDataString(c.ToString()).Length > 1))
                return false;

            return true;
        }

        public void Save(IUdSysConfig sysConfig)
        {
            // The backing field is never empty after the constructor or the setter, so an
            // encrypted entry is always written.
            sysConfig.SetString("PluginSettingsData.conectionPassword", Encrypt(conectionPasswordLocal));
        }

        public void Load(IUdSysConfig sysConfig)
        {
            string enc = sysConfig.GetString("PluginSettingsData.conectionPassword");

            // A missing or empty entry resets to the default; a corrupt entry also ends at the
            // default because Decrypt returns it on failure.
            if (string.IsNullOrEmpty(enc))
                conectionPassword = ConectionPasswordDefault;
            else
                conectionPassword = Decrypt(enc);
        }

        /// <summary>
        /// Uses AES with a fixed 16-byte ASCII key, PKCS7 padding and Base64 output. Any failure is
        /// rethrown as a plain Exception carrying only the localized "encryptionError" text.
        /// </summary>
        private string Encrypt(string code)
        {
            try
            {
                byte[] key = ASCIIEncoding.ASCII.GetBytes("qejwr487jee34dfi");
                var aesScp = new System.Security.Cryptography.AesCryptoServiceProvider
                {
                    Mode = System.Security.Cryptography.CipherMode.ECB,
                    Padding = System.Security.Cryptography.PaddingMode.PKCS7,
                    Key = key,
                };
                aesScp.GenerateIV();
                var aescrypto = aesScp.CreateEncryptor();
                byte[] plaintextByte = ASCIIEncoding.ASCII.GetBytes(code);
                byte[] cipherText = aescrypto.TransformFinalBlock(plaintextByte, 0, plaintextByte.Length);

                return Convert.ToBase64String(cipherText);
            }
            catch
            {
                throw new Exception(ResourceStrings.GetResourceManager().GetString("encryptionError"));
            }
        }

        private string Decrypt(string code)
        {
            try
            {
                byte[] key = ASCIIEncoding.ASCII.GetBytes("qejwr487jee34dfi");
                var aesScp = new System.Security.Cryptography.AesCryptoServiceProvider
                {
                    Mode = System.Security.Cryptography.CipherMode.ECB,
                    Padding = System.Security.Cryptography.PaddingMode.PKCS7,
                    Key = key,
                };
                aesScp.GenerateIV();
                var aescrypto = aesScp.CreateDecryptor();
                // Turns spaces back into '+', since '+' is a Base64 character and a space is not.
                byte[] plainbyteKeyText = Convert.FromBase64String(code.Replace(' ', '+'));
                byte[] PlainText = aescrypto.TransformFinalBlock(plainbyteKeyText, 0, plainbyteKeyText.Length);

                return ASCIIEncoding.ASCII.GetString(PlainText);
            }
            catch
            {
                // Any failure, such as bad Base64 or bad padding, yields the default password
                // instead of throwing.
                return PluginSettingsData.ConectionPasswordDefault;
            }
        }

        /// <summary>
        /// Checks run in order: XML folder, HTML folder, then password. The first failure throws,
        /// so the method returns true or throws and never returns false.
        /// </summary>
        public bool Validate()
        {
            if (!Directory.Exists(xmlReportsLocation))
                throw new FormatException(ResourceStrings.GetResourceManager().GetString("reportLocationErr") + Environment.NewLine + "Directory '" + xmlReportsLocation + "' does not exist");

            if (!Directory.Exists(htmlReportsLocation))
                throw new FormatException(ResourceStrings.GetResourceManager().GetString("reportLocationErr") + Environment.NewLine + "Directory '" + htmlReportsLocation + "' does not exist");

            if (conectionPassword != ConectionPasswordDefault && !PasswordValid(conectionPassword))
                throw new FormatException(ResourceStrings.GetResourceManager().GetString("conectionPasswordFormatErr"));

            return true;
        }

        /// <summary>
        /// Looks up the resource text each time DisplayName is read and falls back to the key
        /// itself if the lookup throws.
        /// </summary>
        public class LocDisplayNameAttribute : DisplayNameAttribute
        {
            private readonly string _resourceName;

            public LocDisplayNameAttribute(string resourceName)
            {
                _resourceName = resourceName;
            }

            public override string DisplayName
            {
                get
                {
                    try
                    {
                        return ResourceStrings.GetResourceManager().GetString(_resourceName);
                    }
                    catch
                    {
                        return _resourceName;
                    }
                }
            }
        }

        [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
        public class LocCategoryAttribute : CategoryAttribute
        {
            /// <summary>
            /// The lookup runs once, when the attribute is constructed, with no fallback, so an
            /// exception from it propagates to whoever reads the attributes.
            /// </summary>
            public LocCategoryAttribute(string resourceName) : base(ResourceStrings.GetResourceManager().GetString(resourceName))
            {
            }
        }
    }
}
