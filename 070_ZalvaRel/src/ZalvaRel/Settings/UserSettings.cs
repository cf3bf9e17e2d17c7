/*
 * Per-user preferences serialized through CommonSettings: device ids, a culture, an activity log
 * cleanup level, a last-login display flag, a common users count and an update check value.
 * SaveCulture and SaveLastLogin each reload the settings file, change one value and write the file
 * back, so the other values already on disk stay as they were.
 */
namespace ZalvaRel.Settings
{
    using System.Xml.Serialization;

    public sealed class UserSettings : CommonSettings<UserSettings>
    {
        private int[] deviceIds;
        private string userCulture;
        private int activityLogCleanupLevel;
        private bool showLastLogin;
        private int lastCommonUsers;
        private int checkForUpdate;

        public UserSettings()
        {
        }

        [XmlElement(ElementName = "DeviceIds")]
        public int[] DeviceIds
        {
            get => this.deviceIds;
            set => this.deviceIds = value;
        }

        [XmlElement(ElementName = "UserCulture")]
        public string UserCulture
        {
            get => this.userCulture;
            set => this.userCulture = value;
        }

        [XmlElement(ElementName = "ActivityLogCleanupLevel")]
        public int ActivityLogCleanupLevel
        {
            get => this.activityLogCleanupLevel;
            set => this.activityLogCleanupLevel = value;
        }

        [XmlElement(ElementName = "ShowLastLogin")]
        public bool ShowLastLogin
        {
            get => this.showLastLogin;
            set => this.showLastLogin = value;
        }

        [XmlElement(ElementName = "LastCommonUsers")]
        public int LastCommonUsers
        {
            get => this.lastCommonUsers;
            set => this.lastCommonUsers = value;
        }

        [XmlElement(ElementName = "CheckForUpdate")]
        public int CheckForUpdate
        {
            get => this.checkForUpdate;
            set => this.checkForUpdate = value;
        }

        /// <summary>
        /// Writes only when this instance is Modified and its culture differs from the one in the
        /// file. In that case the loaded copy takes this culture and is saved, while its DeviceIds
        /// and other values stay as loaded. If the two cultures are equal, nothing is written.
        /// </summary>
        public void SaveCulture(UdPluginApi.Utilities.IUdFailureLog failureLog, string fileName)
        {
            var other = LoadFromFile(failureLog, fileName).Value;
            if (other.UserCulture != this.UserCulture &&
                this.Modified)
            {
                other.UserCulture = this.UserCulture;
                other.SaveToFile(fileName);
            }
        }

        /// <summary>
        /// Follows the same pattern as SaveCulture, applied to ShowLastLogin.
        /// </summary>
        public void SaveLastLogin(UdPluginApi.Utilities.IUdFailureLog failureLog, string fileName)
        {
            var other = LoadFromFile(failureLog, fileName).Value;
            if (other.ShowLastLogin != this.ShowLastLogin &&
                this.Modified)
            {
                other.ShowLastLogin = this.ShowLastLogin;
                other.SaveToFile(fileName);
            }
        }
    }
}
