/*
 * Persists the plugin's settings as Settings.xml in the environment's settings folder, using
 * XmlSerializer for PluginSettingsData. Load falls back to a fresh default object whenever the
 * file is missing or cannot be deserialized, and in every case calls Load(sysConfig) on the result
 * before returning it. Save writes nothing when validation fails.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using UdPluginApi.Framework;

namespace Classic.PanelManager
{
    public static class PluginSettings
    {
        private static string GetSettingsFileName(IUdEnvironmentInfo environment)
        {
            return Path.Combine(environment.SettingsLocation, "Settings.xml");
        }

        /// <summary>
        /// Returns PluginSettingsData typed as object; the caller passes the same object back to
        /// Save.
        /// </summary>
        public static object Load(IUdEnvironmentInfo environmentInfo, IUdSysConfig sysConfig)
        {
            if (File.Exists(GetSettingsFileName(environmentInfo)))
            {
                using (var reader = new XmlTextReader(GetSettingsFileName(environmentInfo)))
                {
                    reader.XmlResolver = null;
                    var serializer = new XmlSerializer(typeof(PluginSettingsData));
                    PluginSettingsData settings = null;
                    try
                    {
                        // CanDeserialize checks that the root element matches the serializer's
                        // type; a mismatch leaves settings null and falls through to defaults.
                        if (serializer.CanDeserialize(reader))
                        {
                            settings = (PluginSettingsData)serializer.Deserialize(reader);
                        }
                    }
                    catch (InvalidOperationException)
                    {
                    }
                    catch (XmlException)
                    {
                    }
                    if (settings != null)
                    {
                        settings.Load(sysConfig);
                        return settings;
                    }
                }
            }
            // Reached both when the file does not exist and when it could not be read as
            // PluginSettingsData.
            var emptySettings = new PluginSettingsData();
            emptySettings.Load(sysConfig);
            return emptySettings;
        }

        /// <summary>
        /// The cast throws InvalidCastException for any object that is not PluginSettingsData.
        /// </summary>
        public static void Save(IUdEnvironmentInfo environmentInfo, IUdSysConfig sysConfig, object settings)
        {
            if (!((PluginSettingsData)settings).Validate())
            {
                return;
            }

            // Creating the writer truncates any existing file before the object is pushed to
            // sysConfig and serialized.
            using (var writer = new StreamWriter(GetSettingsFileName(environmentInfo)))
            {
                ((PluginSettingsData)settings).Save(sysConfig);
                var serializer = new XmlSerializer(typeof(PluginSettingsData));
                serializer.Serialize(writer, (PluginSettingsData)settings);
            }
        }
    }
}
