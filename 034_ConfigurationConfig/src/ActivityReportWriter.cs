/*
 * Writes an XML activity report to a file: a definitions section with title and signature, then a
 * body holding a header row of column captions followed by one data row per activity record read
 * from the database. Either report method builds the header through CreateFileHeader and passes a
 * local function that streams reader rows into LogActivity. Elements opened by the header stay
 * open while rows are appended, and only Dispose closes them. So each instance must run exactly
 * one report method and then be disposed. The site and customer flag must give the same column set
 * in the header and in every row.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using UdPluginApi.Framework.UilsSupport;
using RalroLin.Api;
using IActivityLogger = RalroLin.IActivityLogger;
using ConfigurationConfig;
using ConfigurationConfig.Properties;

internal sealed class ActivityReportWriter : IActivityLogger, IDisposable
{
    /// <summary>
    /// Created in the constructor and shared by all methods; it writes straight to the path given,
    /// so the output grows as rows are logged.
    /// </summary>
    private readonly XmlWriter writer;
    /// <summary>
    /// Adds two extra columns, in both the header row and every data row, when true.
    /// </summary>
    private readonly bool showSiteAndCustomer;
    /// <summary>
    /// Guards Dispose so the three closing tags are written only once.
    /// </summary>
    private bool disposed;
    /// <summary>
    /// Running row number. It is incremented before writing, so the first row gets 1, and it is
    /// never reset.
    /// </summary>
    private long eventCounter;

    internal ActivityReportWriter(string s, bool site)
    {
        showSiteAndCustomer = site;

        // No XML declaration, UTF-8 and indented output. Document conformance is what lets
        // CreateFileHeader write a DOCTYPE before the root element.
        XmlWriterSettings settings = new XmlWriterSettings();
        settings.OmitXmlDeclaration = true;
        settings.ConformanceLevel = ConformanceLevel.Document;
        settings.Encoding = System.Text.Encoding.UTF8;
        settings.Indent = true;
        writer = XmlWriter.Create(s, settings);
    }

    /// <summary>
    /// The header, header row and body rows are written in one pass; the report stays unfinished
    /// until Dispose closes the open elements.
    /// </summary>
    internal void WriteBackupReport(DateTime fromDate, DateTime toDate, int days)
    {
        CreateFileHeader(Resources.OperatorsActivityBackupReport, CreateMainDataTable);
        void CreateMainDataTable()
        {
            IUilsDatabaseReader d = null;
            try
            {
                // The reader may come back null, which produces a report with a header and no
                // rows.
                d = DatabaseGenerator.GetOperatorsActivityBackup(fromDate, toDate, days);
                if (d != null)
                    while (d.Read())
                    {
                        ((IActivityLogger)this).LogActivity(new ActivityEvent(d));
                    }
            }
            finally
            {
                // Disposing in finally releases the reader even if writing a row throws partway
                // through.
                if (d != null)
                    d.Dispose();
            }
        }
    }

    internal void WriteOperatorsReport(DateTime date, string operatorName, DateTime fromDate,
        DateTime toDate, string filter, string pcId, string deviceName,
        List<string> operators, List<string> sites)
    {
        // The local function below captures every filter argument, so CreateFileHeader needs only
        // a parameterless Action.
        CreateFileHeader(Resources.OperatorsActivityReportText,CreateMainDataTable);

        void CreateMainDataTable()
        {
            IUilsDatabaseReader d = null;
            try
            {
                d = DatabaseGenerator.GetFilteredActivityHistory(date, operatorName, fromDate,
                    toDate, filter, pcId, deviceName, operators, sites);
                // Checking for null in the loop condition gives an empty body when no reader is
                // returned.
                while (d != null && d.Read())
                {
                    ((IActivityLogger)this).LogActivity(new ActivityEvent(d));
                }
            }
            finally
            {
                if (d != null)
                    d.Dispose();
            }
        }
    }

    /// <summary>
    /// Explicit interface implementation, which is why the report methods cast this to
    /// IActivityLogger before calling it. Each row is a Data element named as a row, holding cells
    /// in the same order as the header row.
    /// </summary>
    void IActivityLogger.LogActivity(ActivityEvent e) {
        eventCounter++;
        writer.WriteStartElement(XmlTags.TagData);
        writer.WriteAttributeString(XmlTags.TagName, XmlTags.TagRow);
        WriteTaggedString(XmlTags.TagId, eventCounter.ToString());
        // The stored timestamp is shown in local time, formatted with the current culture's
        // default date format.
        WriteTaggedString(XmlTags.TagDate, e.Timestamp.ToLocalTime().ToString());
        WriteTaggedString(XmlTags.TagOperator, e.OperatorName);
        WriteTaggedString(XmlTags.TagPcId, e.PcId);
        WriteTaggedString(XmlTags.TagDeviceId, e.DeviceId);
        WriteTaggedString(XmlTags.TagDeviceName, e.DeviceName);
        WriteTaggedString(XmlTags.TagEntityId, e.EntityId);
        WriteTaggedString(XmlTags.TagIndex, e.EntityIndex.ToString());
        // The numeric action type is cast to the ActivityType enum so it can be turned into
        // readable text.
        WriteTaggedString(XmlTags.TagActivityType, ActivityEvent.GetActivityText((UdPluginApi.Data.ActivityType)e.ActionType));
        if (showSiteAndCustomer)
        {
            WriteTaggedString(XmlTags.TagPlaceName, e.SiteName);
            WriteTaggedString(XmlTags.TagOwnerName, e.CustomerName);
        }
        writer.WriteEndElement();
    } 

    /// <summary>
    /// The three end tags close the open header Data element (which also holds the rows), then
    /// Body, then Report. Calling this without a report method having run first leaves nothing open
    /// to close.
    /// </summary>
    void IDisposable.Dispose()
    {
        if (disposed)
            return;
        disposed = true;
        writer.WriteEndElement();
        writer.WriteEndElement();
        writer.WriteEndElement();
        writer.Close();
    }

    /// <summary>
    /// Runs the body source while Report, Body and the header Data element are still open, so the
    /// rows land inside them.
    /// </summary>
    private void CreateFileHeader(string title, Action bodySource)
    {
        // The body source runs inside the open header element, after the header row.
        writer.WriteDocType(XmlTags.TagReport, null, null, null);
        writer.WriteStartElement(XmlTags.TagReport);
        writer.WriteStartElement(XmlTags.TagDefinitions);

        // A null or empty title omits the title element entirely rather than writing an empty one.
        if (!string.IsNullOrEmpty(title))
            writer.WriteElementString(XmlTags.TagTitle, title);

        writer.WriteStartElement(XmlTags.TagSignuture);
        writer.WriteComment(XmlTags.TagReportSignuture);
        writer.WriteEndElement();
        writer.WriteEndElement();

        writer.WriteStartElement(XmlTags.TagBody);

        // This outer header element is left open on purpose; Dispose closes it after all rows are
        // written.
        writer.WriteStartElement(XmlTags.TagData);
        writer.WriteAttributeString(XmlTags.TagName, XmlTags.TagHeader);
        writer.WriteStartElement(XmlTags.TagData);
        writer.WriteAttributeString(XmlTags.TagName, XmlTags.TagHeaderRow);
        WriteTaggedString(XmlTags.TagIdTitle, Resources.CountIdTitle);
        WriteTaggedString(XmlTags.TagDateTitle, Resources.rpDateText);
        WriteTaggedString(XmlTags.TagOperatorText, Resources.rpOperatorText);
        WriteTaggedString(XmlTags.TagPcIdText, Resources.rpPcIdText);
        WriteTaggedString(XmlTags.TagDeviceIdText, Resources.rpDeviceIdText);
        WriteTaggedString(XmlTags.TagDeviceNameText, Resources.rpDeviceNameText);
        WriteTaggedString(XmlTags.TagEntityIdText, Resources.rpEntityIdText);
        WriteTaggedString(XmlTags.TagEntityIndexText, Resources.rpEntityIndexText);
        WriteTaggedString(XmlTags.TagActivityTypeText, Resources.rpActionNameText);
        // Must stay in step with the same check in LogActivity, or rows would have more or fewer
        // cells than the header has captions.
        if (showSiteAndCustomer)
        {
            WriteTaggedString(XmlTags.TagSiteNameText, Resources.selSiteText);
            WriteTaggedString(XmlTags.TagCustomerNameText, Resources.selCustomerText);
        }
        writer.WriteEndElement();

        bodySource?.Invoke();
    }

    /// <summary>
    /// Every cell, caption or value, is a Data element whose name attribute identifies the column,
    /// with the value as text content.
    /// </summary>
    private void WriteTaggedString(string tag, string str)
    {
        writer.WriteStartElement(XmlTags.TagData);
        writer.WriteAttributeString(XmlTags.TagName, tag);
        writer.WriteString(str);
        writer.WriteEndElement();
    }
}
