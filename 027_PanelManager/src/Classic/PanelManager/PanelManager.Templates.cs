using System.Collections.Generic;
using UdPluginApi.Data;

namespace Classic.PanelManager
{
    public partial class PanelManager
    {
        /// <summary>
        /// The family tag BackupDevice writes into the panel's templates.
        /// </summary>
        public const string UdPanelTemplateIdentifier = "1111";

        /// <summary>
        /// The template style sheets (embedded in Classic.Utilities; not part of the sources).
        /// </summary>
        public const string UdPanelTemplateProgramResource = "TemplateProgram.xslt";

        public const string UdPanelReportTranslatorResource = "ConfigTranslation.xslt";

        public const string LegacyUdPanelHtmlTranslatorResource = "HtmlTranslation.xslt";

        /// <summary>
        /// Lazily passes on each loaded TemplateInfo as IUdTemplateInfo, and reloads the templates
        /// on every enumeration.
        /// </summary>
        private static IEnumerable<IUdTemplateInfo> TemplateInfo
        {
            get
            {
                foreach (global::TemplateInfo info in global::TemplateInfo.LoadTemplates())
                {
                    yield return info;
                }
            }
        }
    }
}
