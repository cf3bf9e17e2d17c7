using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

namespace BraleNix.PanelManager
{
    /// <summary>
    /// The report sections the postprocessor filters (the keys of the builders' instruction tables).
    /// </summary>
    public enum ReportLabel
    {
        Areas,
        Cards,
        Classic_PINs,
        Identifiers,
        Inputs,
        Output_Groups,
        Outputs_Groups,
        Reader_bezel_types,
        Reader_orientation_options,
        ReaderTemplates,
        Terminals
    }

    /// <summary>
    /// The panel entity codes the postprocessor's filters name. Their numeric codes are in no part of
    /// the tree; the members carry only the names the filters use.
    /// </summary>
    public static class PanelEntities
    {
        public enum PanelDoorProtectionPhase { AfterArming }
        public enum PanelCardGenericTemplateCode { REST_EXIT_BUTTON }
        public enum PanelUserBindingType { Classic_PIN_DEFAULT }
        public enum PanelIdentifierType { PIN }
        public enum PanelOutputGroupDataFormat { Formula }
        public enum PanelInputPurposeType { RestrictedAccessInputEmergencyFlag }
    }

    public partial class PluginReportsPostprocessor
    {
        private abstract partial class ReportBuilderBase
        {
            /// <summary>
            /// Applies every section's filter to the loaded report and saves it over the file.
            /// </summary>
            public void Process()
            {
                foreach (ReportLabel label in Enum.GetValues(typeof(ReportLabel)))
                    PopulateLabels(_xDocument, label);
                _xDocument.Save(_fileName);
            }
        }

        private sealed partial class XmlReportBuilder
        {
            public override IEnumerable<XElement> SelectElements(XDocument xmlModifyingDocument, ReportLabel reportType)
            {
                string instruction;
                return removedInstructions.TryGetValue(reportType, out instruction)
                    ? xmlModifyingDocument.XPathSelectElements(instruction).ToList()
                    : Enumerable.Empty<XElement>();
            }

            public override void PopulateLabels(XDocument xmlModifyingDocument, ReportLabel reportType)
            {
                foreach (XElement element in SelectElements(xmlModifyingDocument, reportType))
                    element.Remove();
            }
        }

        private sealed partial class HtmlReportBuilder
        {
            /// <summary>
            /// The xsl:when elements of the section's template (match="&lt;section&gt;/...").
            /// </summary>
            public override IEnumerable<XElement> SelectElements(XDocument xmlModifyingDocument, ReportLabel reportType)
            {
                XNamespace xsl = "http://www.w3.org/1999/XSL/Transform";
                string section = reportType.ToString();
                return xmlModifyingDocument.Descendants(xsl + "template")
                    .Where(t => ((string)t.Attribute("match") ?? string.Empty).StartsWith(section, StringComparison.Ordinal)
                        || ((string)t.Attribute("match") ?? string.Empty).Contains("/" + section + "/"))
                    .SelectMany(t => t.Descendants(xsl + "choose"))
                    .ToList();
            }

            public override void PopulateLabels(XDocument xmlModifyingDocument, ReportLabel reportType)
            {
                string instruction;
                if (!removedInstructions.TryGetValue(reportType, out instruction))
                    return;
                XNamespace xsl = "http://www.w3.org/1999/XSL/Transform";
                string wrapped = "<root xmlns:xsl=\"" + xsl.NamespaceName + "\">" + instruction + "</root>";
                XElement when = XElement.Parse(wrapped).Elements().First();
                foreach (XElement choose in SelectElements(xmlModifyingDocument, reportType))
                    choose.AddFirst(new XElement(when));
            }
        }
    }
}
