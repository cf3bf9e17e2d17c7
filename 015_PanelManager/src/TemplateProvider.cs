using System;
using System.Data;
using System.IO;
using EvteTix.Config;
using EvteTix.Utilities;
using ZalvaRel.Templates;

namespace EvteTix.PanelManager
{
    /// <summary>
    /// The family's side of the device templates: version check, translation style sheets and value
    /// texts (the IXRIREL TemplateProvider, joined into EvteTix).
    /// </summary>
    internal sealed class TemplateProvider : IUdDeviceTemplateProvider
    {
        private readonly IValueTranslator translator;

        internal TemplateProvider(IValueTranslator translator)
        {
            this.translator = translator;
        }

        void IUdDeviceTemplateProvider.CheckTemplateVersion(IDbConnection connection, string templateTag, string templateVersion)
        {
            // Only the family's own native templates are accepted.
            if (!StringComparer.Ordinal.Equals(ResourceLookup.GetString(1068083673), templateTag) || templateVersion == null)
                throw new FileLoadException(LocalizedStrings.GetMessage12());

            Exception exception = PanelManager.CheckSupportedTemplateVersion(templateVersion);
            if (exception != null)
                throw exception;
        }

        Stream IUdDeviceTemplateProvider.LoadTemplateProgram()
        {
            return new LoaderStream("TemplateProgram.xslt");
        }

        Stream IUdDeviceTemplateProvider.LoadTemplateToReportTranslator()
        {
            return new LoaderStream("ConfigTranslation.xslt");
        }

        Stream IUdDeviceTemplateProvider.LoadTemplateToDeltaReportTranslator()
        {
            return new LoaderStream("ConfigDeltaTranslation.xslt");
        }

        Stream IUdDeviceTemplateProvider.LoadHtmlTranslator()
        {
            return new LoaderStream("HtmlTranslation.xslt");
        }

        string IUdDeviceTemplateProvider.TranslateValue(string format, string value)
        {
            return translator.FormatValue(format, value);
        }

        string IUdDeviceTemplateProvider.GetResourceString(string identifier)
        {
            return CultureResources.GetString(identifier);
        }
    }
}
