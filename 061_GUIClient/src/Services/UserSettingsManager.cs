/*
 * Keeps the user settings read from the user settings location and exposes them through
 * IUserSettings; Load must run before any property is read. Load replaces a stored database
 * connection name that the application configuration does not contain with the name of the first
 * configured connection string. Store first re-reads the file so that, unless Modified is set, the
 * culture already on disk is written back instead of the in-memory one.
 */
using GUIClient.Api;
using System.Configuration;
using System.IO;
using RalroLin.Api;
using ZalvaRel.Settings;
using UdPluginApi.Utilities;

namespace GUIClient.Services
{
    internal sealed class UserSettingsManager : IUserSettings, IUserSettingsManager
    {
        private readonly IUdFailureLog failureLog;
        private readonly ISettingsLocations settingsLocations;

        /// <summary>
        /// Null until Load runs.
        /// </summary>
        private UserSettings setting = null!;

        internal UserSettingsManager(IUdFailureLog failureLog, ISettingsLocations settingsLocations)
        {
            this.failureLog = failureLog;
            this.settingsLocations = settingsLocations;
        }

        int IUserSettings.LastCommonUsers { get => setting.LastCommonUsers; set => setting.LastCommonUsers = value; }
        bool IUserSettings.Modified { get => setting.Modified; set => setting.Modified = value; }
        string IUserSettings.DatabaseConnection => setting.DatabaseConnection;
        int IUserSettings.CheckForUpdate { get => setting.CheckForUpdate; set => setting.CheckForUpdate = value; }
        string IUserSettings.UserCulture { get => setting.UserCulture; set => setting.UserCulture = value; }
        bool IUserSettings.ShowLastLogin { get => setting.ShowLastLogin; set => setting.ShowLastLogin = value; }
        int[] IUserSettings.DeviceIds { get => setting.DeviceIds; set => setting.DeviceIds = value; }

        void IUserSettingsManager.Load()
        {
            string settingsFile = settingsLocations.User;

            this.setting = BaseSettings<UserSettings>.LoadFromFile(failureLog, settingsFile).Value;

            // The lookup is by name; when the name is not found, the entry at index 0 is used.
            if (ConfigurationManager.ConnectionStrings[setting.DatabaseConnection] == null)
                setting.DatabaseConnection = ConfigurationManager.ConnectionStrings[0].Name;
        }

        void IUserSettingsManager.Store()
        {
            string settingsFile = settingsLocations.User;
            try
            {
                // This re-read is used only for its culture value.
                var data = BaseSettings<UserSettings>.LoadFromFile(failureLog, settingsFile).Value;

                // do not save culture if user hasn't changed it (and avoid lost information)
                if (!setting.Modified)
                    setting.UserCulture = data.UserCulture;

                setting.SaveToFile(settingsFile);
            }
            catch (IOException e)
            {
                if (failureLog.LogOn)
                    failureLog.Write($"GUIClient.Program.Run() FAILED. IOException: {e}");
            }
        }
    }
}
