/*
 * Returns the process's appSettings section, read for keys such as xmlFileExtension.
 */
namespace ZalvaRel {
    using System.Collections.Specialized;
    using System.Configuration;

    internal abstract class AppSettings {
        internal static NameValueCollection GetAppSettings() {
            return ConfigurationManager.AppSettings;
        }
    }
}
