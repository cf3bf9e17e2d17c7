using System;
using System.Data;
using System.IO;
using BraleNix.Config;
using BraleNix.Utilities;
using ZalvaRel.Templates;

namespace BraleNix.PanelManager
{
    /// <summary>
    /// The family's side of the device templates: version check, translation style sheets and value
    /// texts (EvteTix's TemplateProvider, joined into BraleNix). BraleNix backups carry the family
    /// "unknown" (PanelManager.Backup), so only the template version is checked.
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
