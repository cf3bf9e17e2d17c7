using System;

namespace UdSetupApi
{
    /// <summary>
    /// Database setup of a UD plug-in, loaded and run by the installer.
    /// </summary>
    public interface IUdDatabaseSetup
    {
        Guid Class { get; }

        string Version { get; }

        string DatabaseNameSuffix { get; }

        string ProductName { get; }

        /// <summary>
        /// Installs or upgrades the plug-in database from the installed version.
        /// </summary>
        void Install(ISqlUtilities connection, string version);

        void Uninstall(ISqlUtilities connection, string version);
    }
}
