using System;
using System.IO;

namespace UdSetupApi
{
    /// <summary>
    /// Database access handed by the installer to a setup plug-in.
    /// </summary>
    public interface ISqlUtilities : IDisposable
    {
        /// <summary>
        /// Performs transacted sql script execution.
        /// </summary>
        /// <param name="scriptSource">Stream to the script source.</param>
        /// <param name="gzipped">True when script source is gzip compressed.</param>
        void ExecuteScript(Stream scriptSource, bool gzipped);
    }
}
