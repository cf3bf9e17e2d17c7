using System.Collections.Generic;
using System.IO;
using UdPluginApi.Data;
using UdPluginApi.Framework;

namespace UdPluginApi.Plugin
{
    /// <summary>
    /// Probe should be called before Import or Load to decide whether this manager accepts the
    /// stream.
    /// </summary>
    public interface IUdImportManager
    {
        IEnumerable<IUdManagerFormatInfo> GetImportFileFilters();

        /// <returns>
        /// <see cref="IUdManagerFormatInfo"/> if input stream is accepted as valid.
        /// <see cref="IUdManagerFormatInfo.MightBeAccepted"/> flag might be set, when 
        /// format source is accepted, while presence of source components is missing.
        /// <code>null</code> to indicate input stream is not accepted.
        /// </returns>
        IUdManagerFormatInfo Probe(Stream inputStream);

        /// <summary>
        /// Returns a success flag instead of throwing for input that is rejected.
        /// </summary>
        bool Import(IUdContext context, Stream inputStream);

        bool Load(IUdContext context, Stream inputStream, Stream outputStream);
    }
}
