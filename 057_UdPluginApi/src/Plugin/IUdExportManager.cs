using System;
using System.Collections.Generic;
using System.IO;
using UdPluginApi.Data;
using UdPluginApi.Framework;

#pragma warning disable S4136 // Method overloads should be grouped together

namespace UdPluginApi.Plugin
{
    public interface IUdExportManager
    {
        IEnumerable<IUdManagerFormatInfo> GetExportFileFilters();

        IEnumerable<IUdManagerFormatInfo> GetExportBackupFileFilters();

        /// <summary>
        /// The method Guid picks one entry from GetExportFileFilters; both streams are supplied by
        /// the caller.
        /// </summary>
        void Export(IUdContext context, Stream appDeviceData, Stream outputStream, Guid method);

        /// <summary>
        /// Extracts application specific data from device's backup file.
        /// </summary>
        /// <param name="method">
        /// Method of export from filter list provided by <see cref="GetExportBackupFileFilters"/> 
        /// to be applied.
        /// </param>
        void ExportBackup(Stream backupStream, Stream outputStream, Guid method);
    }
}
