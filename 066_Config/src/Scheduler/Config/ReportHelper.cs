/*
 * Builds a report file path under the configured reports folder, hands the content and that path
 * to UdFiles.UnzipByteArrayToFile, and returns the path. The folder comes from the
 * SchedulerReportsPath setting, falling back to SysConfig.GetDefault when the setting is empty.
 * The file name joins the document type, the device code and a local yyyyMMddHHmmss stamp, ending
 * in .zip for zipped content and .csv otherwise, e.g. <docType>_1234_<14 digits>.csv.
 */
using System;
using System.IO;
using UdPluginApi;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using ZalvaRel;

namespace Scheduler.Config
{
    /// <summary>
    ///     Helper methods to handle the reports
    /// </summary>
    public class ReportHelper
    {
        public static string SaveReportContent(IUdFailureLog failureLog, IUdSysConfig sysConfig, byte[] content, ContentType type, DocumentType docType, string deviceCode)
        {
            var defaultSchedulerPath = sysConfig.GetString(Config.SysConfig.SCHEDULER_REPORTS_PATH);
            if (string.IsNullOrEmpty(defaultSchedulerPath))
            {
                defaultSchedulerPath = new Config.SysConfig(sysConfig).GetDefault(Config.SysConfig.SCHEDULER_REPORTS_PATH);
            }
            var fileExtension = ".csv";
            if (type == ContentType.ZippedMimeType)
            {
                fileExtension = ".zip";
            }
            var reportFileName = $"{docType.ToString()}_{deviceCode}_{DateTime.Now.ToString("yyyyMMddHHmmss")}{fileExtension}";
            var filePath = Path.Combine(defaultSchedulerPath, reportFileName);
            UdFiles.UnzipByteArrayToFile(failureLog, content, filePath);
            return filePath;
        }
    }
}
