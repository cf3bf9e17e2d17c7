/*
 * Adds panel-specific byte results to an existing report, either XML data or HTML. Process picks a
 * processor for the requested format. That processor's constructor loads the file into an
 * XDocument at once, and Generate then runs on it. Both processors work the same way: a
 * caption-to-label dictionary names a section, FindGutsOfPairingReport locates an existing section
 * by that label, and ApplyChanges appends a new section built from the rows GetByteResults returns
 * for the caption's byte value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using EvteTix.Config;
using EvteTix.Utilities;


namespace EvteTix.PanelManager
{
    /// <summary>
    /// Types of reports processed by this module
    /// </summary>
    public enum ProcessedReportType
    {
        /// <summary>
        /// Personalized xml data report
        /// </summary>
        xml,
        /// <summary>
        /// Personalized html report
        /// </summary>
        html
    }

    /// <summary>
    /// Renders a report file specific to Card Verification.
    /// </summary>
    public partial class PluginReportsPostprocessor
    {
        /// <summary>
        /// Processor built by the most recent Process call. It is replaced on every call and
        /// cleared first, so a call that throws in the switch leaves no processor behind.
        /// </summary>
        ReportProcessorBase reportProcessor;
        IDbCommand databaseCommand;
        int panelId;

        /// <summary>
        /// Path of the report last passed to Process; empty until the first call.
        /// </summary>
        string fileName = string.Empty;

        /// <summary>
        /// Creates an object capable of adding data to unimodules panel reports
        /// </summary>
        /// <param name="DatabaseCommand">Command object with an unimodules connection</param>
        /// <param name="PanelId">Id the panel in the database.</param>
        public PluginReportsPostprocessor(IDbCommand DatabaseCommand, int PanelId)
        {
            // Stored as given and handed on to each processor, so every processor built from this
            // instance shares the same command object.
            databaseCommand = DatabaseCommand;
            panelId = PanelId;
        }

        /// <summary>
        /// Generates a new file with unimodules panel information appended
        /// </summary>
        /// <param name="type">File format to process</param>
        /// <param name="fileName">Unimodules pre-processed file to work with</param>
        public void Process(ProcessedReportType type, string fileName)
        {
            this.fileName = fileName;

            reportProcessor = null;

            switch (type)
            {
                case ProcessedReportType.xml:
                    reportProcessor = new XmlReportProcessor(databaseCommand, panelId, this.fileName);
                    break;
                case ProcessedReportType.html:
                    reportProcessor = new HtmlReportProcessor(databaseCommand, panelId, this.fileName);
                    break;
                default:
                    // Reached only for a value outside the two enum members, such as an int cast
                    // to ProcessedReportType. No processor is built and no file is loaded.
                    throw new ArgumentException();
            }

            // The file is already parsed by this point because loading happens in the processor
            // constructor, so a missing or malformed file throws before this line runs.
            reportProcessor.Generate();
        }

        abstract partial class ReportProcessorBase
        {
            internal delegate bool IndexPredicate(int reportId);

            IDbCommand dbCommand;
            int panelId;
            XDocument document;

            public ReportProcessorBase(IDbCommand DatabaseCommand, int PanelId, string FileName)
            {
                dbCommand = DatabaseCommand;
                panelId = PanelId;
                sourceFileName = FileName;

                // Loading here makes construction fail at once, with XDocument's exception, if the
                // file is missing or is not well-formed XML.
                document = XDocument.Load(FileName);
            }

            public abstract IEnumerable<XElement> FindGutsOfPairingReport(XDocument report, ReportField paringReportCaption);
            public abstract void ApplyChanges(XDocument doc, ReportField reportCaption);

            /// <summary>
            /// Deferred: the command runs only when the sequence is enumerated. The reader is
            /// closed and the parameters are cleared only after the last row has been read. If
            /// enumeration stops early, using still disposes the reader, but the parameters stay in
            /// place.
            /// </summary>
            private IEnumerable<int> PanelReportsIds
            {
                get
                {
                    using (IDataReader reader = dbCommand.ExecuteReader())
                    {
                        // The result must contain an Id column holding an int, or GetOrdinal or
                        // GetInt32 throws.
                        while (reader.Read())
                            yield return reader.GetInt32(reader.GetOrdinal("Id"));

                        reader.Close();
                        dbCommand.Parameters.Clear();
                    }
                }
            }

            string sourceFileName = string.Empty;
        }

        sealed class XmlReportProcessor : ReportProcessorBase
        {
            /// <summary>
            /// Maps each caption to the element name used both to search the XML report and to
            /// write new sections. A caption missing from this map throws KeyNotFoundException in
            /// either method.
            /// </summary>
            Dictionary<ReportField, string> xmlLabels = new Dictionary<ReportField, string>()
            {
                {ReportField.smUnimod2004Data, "tblUnimod2004Data"},
                {ReportField.smAFData, "tblAFData"},
                {ReportField.smHitoData, "tblHitoData"},
                {ReportField.smUniKeyData, "tblUniKeyData"},
                {ReportField.smC4HitagData, "tblC4HitagData"},
                {ReportField.smC4KeyDotData, "tblC4KeyDotData"},
                {ReportField.smC4HiDisplayV2Data, "tblC4HIDisplayV2Data"},
                {ReportField.smAirProx1SlowData, "tblAirProx1SlowData"},
                {ReportField.smAirProx1FastData, "tblAirProx1FastData"},
                {ReportField.smAirProx2SlowData, "tblAirProx2SlowData"},
                {ReportField.smAirProx2FastData, "tblAirProx2FastData"}
            };

            public XmlReportProcessor(IDbCommand DatabaseCommand, int PanelId, string FileName)
                : base(DatabaseCommand, PanelId, FileName)
            { }

            public override IEnumerable<System.Xml.Linq.XElement> FindGutsOfPairingReport(XDocument report, ReportField paringReportCaption)
            {
                // Takes every ReportFile child named after the caption whose Index child equals 17
                // and flattens their children into one sequence. The int cast throws if a matching
                // element has no Index child or a non-numeric one.
                return from relatedReport in report.Element("ReportFile").Elements(xmlLabels[paringReportCaption])
                       where (int)relatedReport.Element("Index") == 17
                       from gut in relatedReport.Elements()
                       select gut;
            }

            public override void ApplyChanges(XDocument doc, ReportField reportCaption)
            {
                HashSet<XElement> newReports = new HashSet<XElement>();

                // The caption's enum value is narrowed to a byte to select the results. One
                // element is built per returned row, read by the four column names.
                foreach (Dictionary<string, object> outputTuple in GetByteResults((byte)reportCaption))
                {
                    newReports.Add(new XElement(
                        xmlLabels[reportCaption],
                        new XElement("Index", outputTuple["AbsoluteBytePosition"]),
                        new XElement("FixedString", outputTuple["WordFormat"]),
                        new XElement("LowFrequencyStatus", outputTuple["DecimalActiveByte"]),
                        new XElement("HighFrequencyStatus", outputTuple["HexActiveByte"])
                        ));
                }

                // The new elements are added after the existing children of the root ReportFile,
                // so earlier sections with the same name stay in place.
                doc.Element("ReportFile").Add(newReports);
            }
        }

        sealed class HtmlReportProcessor : ReportProcessorBase
        {
            /// <summary>
            /// Heading texts for each caption. FindGutsOfPairingReport compares heading text with
            /// these exactly, so they must match the report character for character.
            /// </summary>
            Dictionary<ReportField, string> htmlLabels = new Dictionary<ReportField, string>()
                {
                    {ReportField.smUnimod2004Data, "2004 Clock and Data Lines Transitions Dump"},
                    {ReportField.smAFData, "C4 Anxietea Front Lines Dump"},
                    {ReportField.smHitoData, "Hitag 1 and 2 (Byte 250)"},
                    {ReportField.smUniKeyData, "UniKey (Byte 14)"},
                    {ReportField.smC4HitagData, "C4 Hitag 1 (Byte 15)"},
                    {ReportField.smC4KeyDotData, "C4 Key Dot (Byte 28)"},
                    {ReportField.smC4HiDisplayV2Data, "C4 HiDisplayV2 (Byte 7)"},
                    {ReportField.smAirProx1SlowData, "AP1 Slow Trigger Dump"},
                    {ReportField.smAirProx1FastData, "AP1 Fast AND AP2 Trigger Dump"},
                    {ReportField.smAirProx2SlowData, "AP2 Slow Trigger Dump"},
                    {ReportField.smAirProx2FastData, "AP2 Fast Trigger Dump"}
                };

            public HtmlReportProcessor(IDbCommand DatabaseCommand, int PanelId, string FileName)
                : base(DatabaseCommand, PanelId, FileName)
            { }

            public override IEnumerable<System.Xml.Linq.XElement> FindGutsOfPairingReport(System.Xml.Linq.XDocument report, ReportField paringReportCaption)
            {
                // Matches upper-case H2 headings directly under HTML/BODY and returns the node
                // that follows each one. The as cast makes that null when the next node is text or
                // missing.
                return from relatedReport in report.Element("HTML").Element("BODY").Elements("H2")
                       where (string)relatedReport == htmlLabels[paringReportCaption]
                       select relatedReport.NextNode as XElement;
            }

            public override void ApplyChanges(XDocument doc, ReportField reportCaption)
            {
                HashSet<XElement> newReport = new HashSet<XElement>();

                foreach (Dictionary<string, object> outputTuple in GetByteResults((byte)reportCaption))
                {
                    // Each row has four cells, one under each of the four header columns.
                    newReport.Add(new XElement("tr",
                        new XElement("td", outputTuple["AbsoluteBytePosition"]),
                        new XElement("td", outputTuple["WordFormat"]),
                        new XElement("td", outputTuple["DecimalActiveByte"]),
                        new XElement("td", outputTuple["HexActiveByte"])));
                }

                // Appends a heading and a bordered, full-width table to the body. The header row
                // sets widths of 35, 30 and 35 percent on three of the four columns and leaves
                // Fixed String unsized.
                doc.Element("HTML").Element("BODY").Add(
                    new XElement("h2", htmlLabels[reportCaption]),
                    new XElement("table", new XAttribute("width", "100%"), new XAttribute("border", "1"),
                        new XElement("tr",
                            new XElement("th", new XAttribute("width", "35%"), new XAttribute("scope", "col"), "Index"),
                            new XElement("th", new XAttribute("scope", "col"), "Fixed String"),
                            new XElement("th", new XAttribute("width", "30%"), new XAttribute("scope", "col"), "Low Frequency Status"),
                            new XElement("th", new XAttribute("width", "35%"), new XAttribute("scope", "col"), "High Frequency Status")
                        ),
                        newReport)
                    );
            }
        }
    }
}
