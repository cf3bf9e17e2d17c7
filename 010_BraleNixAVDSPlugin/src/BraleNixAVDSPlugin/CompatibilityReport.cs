/*
 * Base for HTML compatibility reports. GetCheckCompatibilityReport builds an Html document by
 * adding styles, a title, a device header and then the checks, and returns it serialized to bytes.
 * Subclasses supply the checks by overriding WriteChecks, which throws NotImplementedException in
 * this class, and they may also override WriteStyle and WriteHeader. ReportType is set at the
 * start of each call so those overrides can read it. The report disposes the database connection
 * it was given when it is itself disposed.
 */
using System;
using EvteTix.Config;
using BraleNixAVDSPlugin.CheckCompatibility;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using ZalvaRel.Html;

namespace BraleNixAVDSPlugin
{
    /// <summary>
    /// Generic Class for getting Check Compatibility report in html format
    /// </summary>
    public abstract class CompatibilityReport : IDisposable
    {
        /// <summary>
        /// Passed to doc.Write when the report is serialized.
        /// </summary>
        private readonly IUdFailureLog failureLog;
        /// <summary>
        /// Supplies the panel name and account code shown in the header.
        /// </summary>
        private readonly IUdAccountCodeHelper accountCodeHelper;

        protected readonly int DeviceIdentifier;
        /// <summary>
        /// Not readonly, because each GetCheckCompatibilityReport call replaces it before the write
        /// steps run.
        /// </summary>
        protected CompatibilityCheckReportElement ReportType;
        protected readonly string Login;
        /// <summary>
        /// Disposed by Dispose, so its lifetime ends with the report's.
        /// </summary>
        protected readonly System.Data.IDbConnection DbConnection;
        protected CompatibilityReport(IUdFailureLog failureLog, IUdAccountCodeHelper accountCodeHelper, int deviceIdentifier, string login, System.Data.IDbConnection dbConnection)
        {
            this.failureLog = failureLog;
            this.accountCodeHelper = accountCodeHelper;
            DeviceIdentifier = deviceIdentifier;
            Login = login;
            DbConnection = dbConnection;
        }

        /// <summary>
        /// Starting point of generating the document
        /// </summary>
        /// <param name="reportType">Checker report based on reportType from the configuration file</param>
        /// <param name="reportName">Name of the report</param>
        /// <returns></returns>
        public byte[] GetCheckCompatibilityReport(CompatibilityCheckReportElement reportType, string reportName)
        {
            // Set first so the WriteStyle, WriteHeader and WriteChecks overrides all see the type
            // for this call.
            ReportType = reportType;
            var doc = new Html();
            // Registers the CSS classes that the tags reference by name, such as clsH1Title for
            // the title added next.
            WriteStyle(doc);
            // The title reads as the localized report title, then " - ", then reportName.
            doc.AddTag<H1>(string.Empty, "clsH1Title", CultureResources.GetString("TITLE_REPORT_TITLE") + " - " + reportName);

            // Write header
            WriteHeader(doc);

            // Exceptions from WriteChecks reach the caller, so no document is serialized when a
            // check fails to write.
            try {
                WriteChecks(doc);
                
            } catch (Exception ex) {
                throw ex;
            }

            // Return html document serialized
            return doc.Write(failureLog, true);
        }

        /// <summary>
        /// Each AddStyle call pairs a class name with its CSS declarations. Renaming a class here
        /// means renaming every tag that uses it, such as clsDiagLine and clsDiagVal in
        /// WriteHeader.
        /// </summary>
        protected virtual void WriteStyle(Html doc)
        {
            doc.AddStyle("DIVThinLine", "height: 1px; background-color: lightgrey; display:block;");
            doc.AddStyle("DivLines", "border: 1px solid #b1e1e3; border-collapse:collapse;");
            doc.AddStyle("clsH1Title", "text-align: left; margin: 0; background-color: #e16d303d; padding: 3px 10px 3px 15px; border-left: 8px solid #e16d30;");
            doc.AddStyle("clsH1TitleSection", "Margin: 0; background-color: #4a686d3d; padding: 3px 10px 3px 15px; border-left: 8px solid #e16d30;");
            doc.AddStyle("clsDiagLine", "font-size:12px; font-family:Arial, sans-serif; color:#696969; width: 50%;");
            doc.AddStyle("clsDiagVal", "font-size:12px; font-family:Arial, sans-serif; ");
            doc.AddStyle("clsh2Title", "padding: 7px 10px 3px; background-color: #b1e1e357; color: #333333;");
            doc.AddStyle("clsp2Description", "padding-left: 15px; line-height: 20px;");

            doc.AddStyle("clsCheckReport", "font-size:12px; font-family:Arial, sans-serif;");
            doc.AddStyle("clsCheckHeader", "padding: 0px 10px 0px; background-color: #b1e1e357; color: #006666;");
            doc.AddStyle("clsCheckDetails", "display:block; word-wrap:break-word;line-height:20px");
            doc.AddStyle("clsCheckDesc", "float:left; padding:5px 10px; width:398px; color:#696969");
            doc.AddStyle("clsCheckResult", "float:left; padding:5px; width:185px");
            doc.AddStyle("clsCheckMsg", "float:left; padding:5px; width:292px;");
            doc.AddStyle("clsIcon16", "width: 16px; height: 16px; float: left;");
            doc.AddStyle("clsIconOk", "background-image: url(\"./images/check.png\");");
            doc.AddStyle("clsIconError", "background-image: url(\"./images/Error_icon_16x16.png\");");
            doc.AddStyle("clsIconWarning", "background-image: url(\"./images/Warning_icon_16x16.png\");");
        }

        /// <summary>
        /// Generate header for report
        /// </summary>
        /// <param name="doc"></param>
        protected virtual void WriteHeader(Html doc)
        {
            string label = CultureResources.GetString("LABEL_HEADER_0");
            string label2 = CultureResources.GetString("LABEL_HEADER_1");

            // A missing or empty name is shown as "(-)" so the value cell is never blank.
            string panelName = accountCodeHelper.GetPanelName(DeviceIdentifier);
            if (string.IsNullOrEmpty(panelName))
                panelName = "(-)";
            doc.AddTag<Span>(string.Empty, "clsDiagLine", label);
            doc.AddTag<Span>(string.Empty, "clsDiagVal", panelName);
            // The Div holding a line break ends each label/value pair.
            doc.AddTag<Div>(string.Empty, string.Empty, "<br/>");

            string panelAccountCode = accountCodeHelper.GetPanelAccountCode(DeviceIdentifier);
            if (string.IsNullOrEmpty(panelAccountCode))
                panelAccountCode = "(-)";
            doc.AddTag<Span>(string.Empty, "clsDiagLine", label2);
            doc.AddTag<Span>(string.Empty, "clsDiagVal", panelAccountCode);
            doc.AddTag<Div>(string.Empty, string.Empty, "<br/>");
        }

        /// <summary>
        /// Generate the checks report
        /// </summary>
        /// <param name="doc"></param>
        protected virtual void WriteChecks(Html doc)
        {
            // Overrides must not call this base method, because it always throws.
            throw new NotImplementedException("WriteChecks must be implemented on inherited method.");
        }

        public void Dispose()
        {
            // Null-conditional, so a report built without a connection can still be disposed.
            DbConnection?.Dispose();
        }
    }
}
