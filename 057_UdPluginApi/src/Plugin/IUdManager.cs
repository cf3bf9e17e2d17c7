using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UdPluginApi.Data;
using UdPluginApi.Framework;

#pragma warning disable S4136 // Method overloads should be grouped together

namespace UdPluginApi.Plugin
{
    /// <summary>
    /// Per-device lifecycle: create, remove, backup and restore, plus reports, templates and
    /// settings.
    /// </summary>
    public interface IUdManager
    {
        bool CreateDevice(IUdContext context);

        void RemoveDevice(IUdContext context);

        /// <summary>
        /// Writes into a stream owned by the caller; RestoreDevice reads the same form back.
        /// </summary>
        void BackupDevice(IUdContext context, Stream destination);

        void RestoreDevice(IUdContext context, Stream source);

        /// <summary>
        /// Transforms input into output stream using generic embedded xslt stylesheet.
        /// Each resource type is formatted independently. 
        /// At least on 'Device' section must be defined in application specific data.
        /// </summary>
        /// <exception cref="UdProgressAbortedException" />
        /// <exception cref="UdOperationInvalidException" />
        void GenerateXmlReport(IUdContext context, Stream input, Stream output);

        /// <param name="leftInfo">
        /// For 'xml' and 'diff' actual text, otherwise format name. 
        /// </param>
        /// <param name="leftInput">
        /// Might be None.
        /// </param>
        /// <param name="rightInfo">
        /// For 'diff' and 'rdiff' actual text, otherwise format name. 
        /// </param>
        /// <param name="rightInput">
        /// Might be None.
        /// </param>
        void GenerateCompareReport(
            IUdContext context, UdReportType reportType,
            string leftInfo, Stream leftInput, string rightInfo, Stream rightInput,
            Stream output, UdComparisonFlags showAll);

        /// <summary>
        /// Works on a report file that has already been written, named by reportFileName.
        /// </summary>
        void ReportPostProcessing(IUdContext context, UdReportType reportType, string reportFileName);

        /// <summary>
        /// Creates list of device templates from plugin 'templates' resource.
        /// </summary>
        /// <returns>Enumerable of device templates.
        /// </returns>
        IEnumerable<IUdTemplateInfo> BuildinTemplates(IUdContext context);

        /// <summary>
        /// PC Loader 2 identifer of device-info.xml file.
        /// </summary>
        /// <param name="DeviceIdentifier"></param> Device Panel Identifer 
        /// <param name="panelCode"></param> CP Code Of Device
        void UpdateCustomIdentifier(int DeviceIdentifier, string panelCode);

        /// <summary>
        /// Reads plugin preferences. 
        /// </summary>
        /// <returns>Preferences object.</returns>
        object LoadPluginSettings();

        /// <summary>
        /// Writes plugin preferences.
        /// </summary>
        /// <param name="settings">Preferences object.</param>
        void SavePluginSettings(object settings);

        /// <summary>
        /// Get account validator
        /// </summary>
        /// <returns>Account validator</returns>
        IUdAccountCodeValidation GetPluginAccountValidator(IUdAccountValidatorHelper accountValidatorHelper);

        /// <summary>
        /// Pair this with IsBackupVersionSupported so a backup is checked before RestoreDevice
        /// reads it.
        /// </summary>
        string GetBackupVersion(IUdContext context);

        bool IsBackupVersionSupported(string version);

        /// <summary>
        /// Only records older than anonymizeOlderThan are covered, within the given database
        /// context.
        /// </summary>
        void RunDataAnonymization(string databaseContext, DateTime anonymizeOlderThan);
    }
}
