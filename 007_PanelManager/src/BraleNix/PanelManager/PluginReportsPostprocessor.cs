/*
 * Picks a report builder for an already-written XML or HTML report file and runs it. Process
 * stores the file name, builds either the XML or the HTML builder from the stored command, panel
 * id and file, and then calls that builder's Process. Both builders derive from ReportBuilderBase,
 * whose constructor loads the whole file into an XDocument, so a missing or malformed file fails
 * while the builder is being created. Each builder keeps its own table of filter expressions per
 * report label: XPath selectors for XML and xsl:when elements for HTML.
 */
using System;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Collections.Generic;
using System.Data;

namespace BraleNix.PanelManager
{
    public partial class PluginReportsPostprocessor
    {
        /// <summary>
        /// Holds the builder chosen by the latest Process call and is replaced on every call, so it
        /// only ever refers to the most recent report file.
        /// </summary>
        private ReportBuilderBase _responsibleProcessor;
        /// <summary>
        /// Taken from the constructor and passed unchanged to every builder that Process creates.
        /// </summary>
        private IDbCommand dbCommand;
        private int PanelId;
        private string _fileName = string.Empty;

        public PluginReportsPostprocessor(IDbCommand DatabaseCommand, int PanelId)
        {
            dbCommand = DatabaseCommand;
            this.PanelId = PanelId;
        }

        /// <summary>
        /// Handles one report file through the matching builder. A new builder is created on each
        /// call, so one postprocessor can handle several files in turn.
        /// </summary>
        public void Process(ProcessedReportType type, string fileName)
        {
            _fileName = fileName;

            // Cleared before the switch so that, when the type is rejected, no builder from an
            // earlier call is left in the field.
            _responsibleProcessor = null;
            switch (type)
            {
                case ProcessedReportType.xml:
                    _responsibleProcessor = new XmlReportBuilder(dbCommand, PanelId, _fileName);
                    break;
                case ProcessedReportType.html:
                    _responsibleProcessor = new HtmlReportBuilder(dbCommand, PanelId, _fileName);
                    break;
                // Reached for any value other than xml and html, for example
                // (ProcessedReportType)2 cast from an integer. In that case nothing is loaded or
                // processed.
                default:
                    throw new ArgumentException();
            }

            // Runs only after the builder's constructor has already parsed the file into its
            // XDocument.
            _responsibleProcessor.Process();
        }

        private abstract partial class ReportBuilderBase
        {
            /// <summary>
            /// Stores the inputs and parses the whole file at once with XDocument.Load. A nested
            /// class has no access to the outer instance's fields, so the command and panel id have
            /// to arrive through these parameters. An unreadable path or invalid XML throws here,
            /// and the derived builder is never completed.
            /// </summary>
            public ReportBuilderBase(IDbCommand DatabaseCommand, int PanelId, string FileName)
            {
                dbCommand = DatabaseCommand;
                this.PanelId = PanelId;
                _fileName = FileName;
                _xDocument = XDocument.Load(FileName);
            }

            private IDbCommand dbCommand;
            private int PanelId;
            private string _fileName = string.Empty;
            private XDocument _xDocument;

            internal sealed class ElementSetHolder
            {
                public HashSet<XElement> elements;
            }

            internal delegate bool IndexPredicate(int x);
            /// <summary>
            /// Both members take the document to modify and a report label, and each derived
            /// builder supplies its own form of them.
            /// </summary>
            public abstract IEnumerable<XElement> SelectElements(XDocument xmlModifyingDocument, ReportLabel reportType);
            public abstract void PopulateLabels(XDocument xmlModifyingDocument, ReportLabel reportType);
        }

        private sealed partial class XmlReportBuilder : ReportBuilderBase
        {
            private Dictionary<ReportLabel, string> removedInstructions = new Dictionary<ReportLabel, string>()
            {
                { ReportLabel.Areas, "/PanelEntities/Areas/Area[phases/phase/@phaseId != " + (int)PanelEntities.PanelDoorProtectionPhase.AfterArming + " and phases/phase[@phaseId = " + (int)PanelEntities.PanelDoorProtectionPhase.AfterArming + "]]" },
                { ReportLabel.Cards, "/PanelEntities/Cards/Card[template[not(genericTemplate) or genericTemplate/code != " + Convert.ToInt32(PanelEntities.PanelCardGenericTemplateCode.REST_EXIT_BUTTON) + "]]" },
                { ReportLabel.Classic_PINs, "/PanelEntities/Classic_PINs/Classic_PIN[@userbindingType != " + (int)PanelEntities.PanelUserBindingType.Classic_PIN_DEFAULT + "]" },
                { ReportLabel.Identifiers, "/PanelEntities/Identifiers/Identifier[type != " + Convert.ToInt32(PanelEntities.PanelIdentifierType.PIN) + "]" },
                { ReportLabel.Inputs, "/PanelEntities/Inputs/Input[inputControl/controlTypeId != 33 and (inputControl[linkedTerminals/linkedTerminal/@terminalTypeId != 4 and linkedTerminals/linkedTerminal/@terminalTypeId != 5] or inputPurpose/@purposeId != 11)]" },
                { ReportLabel.Output_Groups, "/PanelEntities/Output_Groups/Output_Group[outputGroupAbility/@abilityId != 0 or format/formatId != 1]" },
                { ReportLabel.Outputs_Groups, "/PanelEntities/Outputs_Groups/Outputs_Group[@maintTime > 0 or (format[@formatId != " + (int)PanelEntities.PanelOutputGroupDataFormat.Formula + "] or (format[@formatId = " + (int)PanelEntities.PanelOutputGroupDataFormat.Formula + "] and @lengthFormula != \"unused\")) or outputGroupAbility[@abilityId != 0 or (@supportedParameter != null and @supportedParameter != \"\")]]" },
                { ReportLabel.Reader_bezel_types, "/PanelEntities/Reader_bezel_types/Reader_bezel_type[(isUserDefault[@isDefault = 0] or isUserDefault[not(@isDefault)]) and types/type/@typeId != " + Convert.ToInt32(PanelEntities.PanelInputPurposeType.RestrictedAccessInputEmergencyFlag) + "]" },
                { ReportLabel.Reader_orientation_options, "/PanelEntities/Reader_orientation_options/Reader_orientation_option" + "[(isUserDefault[@isDefault = 0] or (isUserDefault[not(@isDefault)])) or (orientation[not(isReverse) or isReverse/@isReverse = 0 or isReverse/@isReverse = null])]" },
                { ReportLabel.ReaderTemplates, "/PanelEntities/ReaderTemplates/ReaderTemplate[(isUserDefault[@isDefault = 0] or (isUserDefault[not(@isDefault)])) or (bezelType[isUserDefault[@isDefault = 0]])]" },
                { ReportLabel.Terminals, "/PanelEntities/Terminals/Terminal[not(inputs/input)]" }
            };

            public XmlReportBuilder(IDbCommand DatabaseCommand, int PanelId, string FileName)
                : base(DatabaseCommand, PanelId, FileName)
            {
            }
        }

        private sealed partial class HtmlReportBuilder : ReportBuilderBase
        {
            /// <summary>
            /// Uses the same eleven labels as the XML builder, but each value is an xsl:when
            /// element whose test is relative to the item element, so it only makes sense inside a
            /// template matching that item. For some labels the test is the opposite of the XML
            /// selector. For Cards, the XML entry matches templates without a generic template or
            /// with a code other than the exit-button code, while this test matches exactly that
            /// code. For others, such as Identifiers, the comparison is the same.
            /// </summary>
            private Dictionary<ReportLabel, string> removedInstructions = new Dictionary<ReportLabel, string>()
            {
                { ReportLabel.Areas, "<xsl:when test=\"phases/phase/@phaseId != " + (int)PanelEntities.PanelDoorProtectionPhase.AfterArming + " and phases/phase[@phaseId = " + (int)PanelEntities.PanelDoorProtectionPhase.AfterArming + "]\"/>" },
                { ReportLabel.Cards, "<xsl:when test=\"template/genericTemplate/code = " + Convert.ToInt32(PanelEntities.PanelCardGenericTemplateCode.REST_EXIT_BUTTON) + "\"/>" },
                { ReportLabel.Classic_PINs, "<xsl:when test=\"@userbindingType != " + (int)PanelEntities.PanelUserBindingType.Classic_PIN_DEFAULT + "\"/>" },
                { ReportLabel.Identifiers, "<xsl:when test=\"type != " + Convert.ToInt32(PanelEntities.PanelIdentifierType.PIN) + "\"/>" },
                { ReportLabel.Inputs, "<xsl:when test=\"not(inputControl[controlTypeId != 33] and (inputControl[linkedTerminals/linkedTerminal/@terminalTypeId = 4 or linkedTerminals/linkedTerminal/@terminalTypeId = 5] or inputPurpose/@purposeId = 11))\"/>" },
                { ReportLabel.Output_Groups, "<xsl:when test=\"(outputGroupAbility/@abilityId = 0 and format/formatId = 1)\"/>" },
                { ReportLabel.Outputs_Groups, "<xsl:when test=\"@maintTime = 0 and ((format[@formatId != " + (int)PanelEntities.PanelOutputGroupDataFormat.Formula + "] or (format[@formatId = " + (int)PanelEntities.PanelOutputGroupDataFormat.Formula + "] and @lengthFormula = 'unused')) and (outputGroupAbility[@abilityId = 0 and ((@supportedParameter = null) or (@supportedParameter = ''))]))\" />" },
                { ReportLabel.Reader_bezel_types, "<xsl:when test=\"(isUserDefault[@isDefault = 0] or (isUserDefault[not(@isDefault)])) and types/type/@typeId = " + Convert.ToInt32(PanelEntities.PanelInputPurposeType.RestrictedAccessInputEmergencyFlag) + "\" />"},
                { ReportLabel.Reader_orientation_options, "<xsl:when test=\"(isUserDefault[@isDefault = 0] or (isUserDefault[not(@isDefault)])) and not(orientation[not(isReverse) or isReverse/@isReverse = 0 or isReverse/@isReverse = null])\" />" },
                { ReportLabel.ReaderTemplates, "<xsl:when test=\"(isUserDefault[@isDefault = 0] or (isUserDefault[not(@isDefault)])) and not(bezelType[isUserDefault[@isDefault = 0]])\" />" },
                { ReportLabel.Terminals, "<xsl:when test=\"not(inputs/input)\" />" }
            };

            public HtmlReportBuilder(IDbCommand DatabaseCommand, int PanelId, string FileName)
                : base(DatabaseCommand, PanelId, FileName)
            {
            }
        }
    }
}
