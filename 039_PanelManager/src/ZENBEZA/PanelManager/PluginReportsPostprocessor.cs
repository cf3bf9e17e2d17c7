/*
 * Removes parts of a saved panel report, in XML or HTML form. Process records the file name, picks
 * a builder for the requested format and calls its TransformFile. Constructing the builder already
 * loads the file into an XDocument, so a missing or malformed file fails before TransformFile
 * runs. Each builder maps a ReportTypeShowFilters value to an XPath expression that locates one
 * report section, and its ApplyChanges edits the document it is given. The HTML builder deletes
 * the matched elements, while the XML builder deletes Captions elements that are unrelated to any
 * match.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;


namespace ZENBEZA.PanelManager
{
    /// <summary>
    /// Selects which builder Process creates; any value outside these two makes Process throw.
    /// </summary>
    public enum ProcessedReportType { Xml, Html }

    public partial class PluginReportsPostprocessor
    {
        /// <summary>
        /// Replaced on every Process call, so it only holds the builder for the most recent file.
        /// </summary>
        private ReportBuilderBase reportBuilder;
        private IDbCommand databaseCommand;
        private int panelId;
        private string reportFileName = string.Empty;

        /// <summary>
        /// Only stores the command and panel id; nothing is opened or read until Process.
        /// </summary>
        public PluginReportsPostprocessor(IDbCommand DatabaseCommand, int PanelId)
        {
            this.databaseCommand = DatabaseCommand;
            this.panelId = PanelId;
        }

        public void Process(ProcessedReportType type, string fileName)
        {
            this.reportFileName = fileName;

            // Cleared first so that if a builder constructor throws, the previous file's builder
            // is not left in place.
            this.reportBuilder = null;

            switch (type)
            {
                case ProcessedReportType.Xml: 
                    this.reportBuilder = new XmlReportBuilder(this.databaseCommand, this.panelId, this.reportFileName);
                    break;
                case ProcessedReportType.Html:
                    this.reportBuilder = new HtmlReportBuilder(this.databaseCommand, this.panelId, this.reportFileName);
                    break;
                // Reached only by values not declared in ProcessedReportType, such as an integer
                // cast to the enum.
                default:
                    throw new ArgumentException();
            }

            // Runs only after the builder's constructor has loaded the file successfully.
            this.reportBuilder.TransformFile();
        }

        private abstract partial class ReportBuilderBase
        {
            private IDbCommand databaseCommand;
            private int panelId;
            private XDocument document;
            private string fileName = string.Empty;

            public ReportBuilderBase(IDbCommand DatabaseCommand, int PanelId, string FileName)
            {
                this.databaseCommand = DatabaseCommand;
                this.panelId = PanelId;
                this.fileName = FileName;
                // Loads the whole file eagerly, so file access errors and XML parse errors surface
                // from the constructor and therefore from Process.
                this.document = XDocument.Load(FileName);
            }

            /// <summary>
            /// Implementations edit the document passed in rather than the one loaded here; the
            /// caller decides which instance is changed.
            /// </summary>
            public abstract void ApplyChanges(XDocument pDocument, ReportTypeShowFilters pShowFilter);
            /// <summary>
            /// Returns the elements that the subclass's XPath for this filter matches in the
            /// document's current state.
            /// </summary>
            public abstract IEnumerable<XElement> GetCaptionsInSectionToRemove(XDocument pDocument, ReportTypeShowFilters pShowFilter);
        }

        private sealed class HtmlReportBuilder : ReportBuilderBase
        {
            /// <summary>
            /// One XPath per filter. Section divs are found by their class attribute, but the
            /// electric fault entry matches any element with class C_RT that has a th child whose
            /// text contains the phrase. A filter missing from this table makes the indexer throw
            /// KeyNotFoundException.
            /// </summary>
            private Dictionary<ReportTypeShowFilters, String> HtmlLabels = new Dictionary<ReportTypeShowFilters, String>
            { 
                { ReportTypeShowFilters.None,                        @"//div[@class='GENERAL INFORMATION']" },
                { ReportTypeShowFilters.PanelConfigurationData,      @"//div[@class='Panel configuration data']" },
                { ReportTypeShowFilters.PanelEvents,                 @"//div[@class='Panel events']" },
                { ReportTypeShowFilters.PanelAlarms,                 @"//div[@class='Panel alarms']" },
                { ReportTypeShowFilters.SabotageAlarmInputZones,     @"//div[@class='Active sabotage alarm input zones']" },
                { ReportTypeShowFilters.TechnicalAlarmInputZones,    @"//div[@class='Active technical alarm input zones']" },
                { ReportTypeShowFilters.InputZonesWithElectricFault, @"//*[child::th[contains(text(), 'Active input zones with electric fault')] and @class='C_RT']" }
            };

            public HtmlReportBuilder(IDbCommand DatabaseCommand, int PanelId, string FileName)
                : base(DatabaseCommand, PanelId, FileName) { }

            public override void ApplyChanges(XDocument pDocument, ReportTypeShowFilters pShowFilter)
            {
                // GetCaptionsInSectionToRemove is lazy and removal changes the tree during this
                // loop, so the matches are materialized with ToList before removing.
                foreach (XElement el in GetCaptionsInSectionToRemove(pDocument, pShowFilter).ToList())
                {
                    el.Remove();
                }
            }

            public override IEnumerable<XElement> GetCaptionsInSectionToRemove(XDocument pDocument, ReportTypeShowFilters pShowFilter)
            {
                return pDocument.XPathSelectElements(HtmlLabels[pShowFilter]);
            }
        }

        private sealed class XmlReportBuilder : ReportBuilderBase
        {
            /// <summary>
            /// Captions are found by an exact Text child value. For electric faults, a Columns
            /// element matches when a text node of any Text child contains the phrase, so longer
            /// titles still match.
            /// </summary>
            private Dictionary<ReportTypeShowFilters, String> XmlLabels = new Dictionary<ReportTypeShowFilters, String>
            { 
                { ReportTypeShowFilters.None,                        @"//Captions[Text ='GENERAL INFORMATION']" },
                { ReportTypeShowFilters.PanelConfigurationData,      @"//Captions[Text ='Panel configuration data']" },
                { ReportTypeShowFilters.PanelEvents,                 @"//Captions[Text ='Panel events']" },
                { ReportTypeShowFilters.PanelAlarms,                 @"//Captions[Text ='Panel alarms']" },
                { ReportTypeShowFilters.SabotageAlarmInputZones,     @"//Captions[Text ='Active sabotage alarm input zones']" },
                { ReportTypeShowFilters.TechnicalAlarmInputZones,    @"//Captions[Text ='Active technical alarm input zones']" },
                { ReportTypeShowFilters.InputZonesWithElectricFault, @"//Columns[Text/text()[contains(., 'Input zones with electric fault')]]" }
            };

            public XmlReportBuilder(IDbCommand DatabaseCommand, int PanelId, string FileName)
                : base(DatabaseCommand, PanelId, FileName) { }

            public override void ApplyChanges(XDocument pDocument, ReportTypeShowFilters pShowFilter)
            {
                // Collects the ancestors of every match, not the matches themselves; with no match
                // the set is empty.
                HashSet<XElement> ParentAndAncestors = new HashSet<XElement>(
                      from element in GetCaptionsInSectionToRemove(pDocument, pShowFilter)
                      from anc in element.Ancestors()
                      select anc);

                // The descendant list is copied first because removing elements while enumerating
                // the live Descendants sequence would disturb the walk.
                foreach (XElement el in pDocument.Descendants("Report").Descendants().ToList())
                {
                    if (el.Name == "Captions")
                    {
                        // A Captions element is kept only when it is itself an ancestor of a match
                        // or lies below one. For example, when nothing matched, the set is empty
                        // and every Captions under Report is removed.
                        if ((!ParentAndAncestors.Contains(el)) && (!el.Ancestors().Any(ParentAndAncestors.Contains)))
                        {
                            el.Remove();
                        }
                    }
                }
            }

            public override IEnumerable<XElement> GetCaptionsInSectionToRemove(XDocument pDocument, ReportTypeShowFilters pShowFilter)
            {
                return pDocument.XPathSelectElements(XmlLabels[pShowFilter]);
            }
        }
    }
}
