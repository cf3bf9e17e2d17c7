using System;
using IXRIREL.ConfigurationControl;
using IXRIREL.PanelManager;
using IXRIREL.Utilities;
using UdPluginApi;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using UdPluginApi.Utilities.C4;
using ZalvaRel.IoC;

namespace ATS1000APlugin
{
    /// <summary>
    /// Panel Plugin Root Class
    /// </summary>
    [UdProbe("00BA7A7E-8E20-4bba-BD3F-2A54CEFCB958")]                       // Unique plugin type ID. 
    [UdPlugin("8D4B2D44-28FE-430C-9ED5-B8092751A879", "028.028.0000",       // Unique plugin ID and version
        typeof(DbBackupManifest),                                           // Db backup support
        CommunicationType = UdCommunicationType.Usb)]                       // Communication type of device
    public sealed partial class ATS1000APanelPlugin : IDisposable, IServiceProvider
    {
        #region Fields

        /// <summary>
        /// Service provider.
        /// </summary>
        private readonly IServiceProvider serviceProvider;

        #endregion

        #region IServiceProvider

        /// <summary>
        /// Gets the service object of the specified type.
        /// </summary>
        /// <param name="serviceType">The type of service object to get.</param>
        /// <returns>The service object, or null when there is none.</returns>
        object IServiceProvider.GetService(Type serviceType) => serviceProvider.GetService(serviceType);

        #endregion IServiceProvider

        #region IDisposable

        /// <summary>
        /// Releases the service provider.
        /// </summary>
        void IDisposable.Dispose()
        {
            // Suppressing finalization is harmless here because the class declares no finalizer;
            // the call keeps the standard dispose pattern intact.
            GC.SuppressFinalize(this);
            // The plugin owns the provider built in its constructor. Only a provider that
            // implements IDisposable is released, so a plain provider passes through without
            // error.
            if (serviceProvider is IDisposable disposable)
            {
                disposable.Dispose();
            }
        }

        #endregion IDisposable
    }
}
