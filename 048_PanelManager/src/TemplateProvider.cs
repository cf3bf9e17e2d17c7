/*
 * Serves the PanelManager plugin's template resources to the host through
 * IUdDeviceTemplateProvider. It checks an incoming template's tag and version, hands out embedded
 * XSLT streams, and passes value formatting and resource lookups to an injected translator and to
 * CultureResources.
 */
using System;
using IXRIREL.Config;
using IXRIREL.Utilities;
using UdPluginApi.Utilities;
using UdPluginApi.Utilities.C4;
using ZalvaRel.Templates;

internal sealed class TemplateProvider : IUdDeviceTemplateProvider
{
    const string TemplateTag = "PanelManager";

    readonly IValueTranslator translator;

    internal TemplateProvider(IValueTranslator translator)
    {
        this.translator = translator;
    }

    void IUdDeviceTemplateProvider.CheckTemplateVersion(System.Data.IDbConnection conn, string templateTag, string templateXml)
    {
        // A wrong tag and missing XML both raise the same FileLoadException text; only after both
        // pass is the version checked.
        if (!StringComparer.Ordinal.Equals(TemplateTag, templateTag))
        {
            throw new System.IO.FileLoadException(ResourceStrings.ResourceText05());
        }

        if (templateXml == null)
        {
            throw new System.IO.FileLoadException(ResourceStrings.ResourceText05());
        }

        // The version check returns an exception instead of throwing it, and it is thrown here
        // only when present.
        Exception exception = IXRIREL.PanelManager.PanelManager.CheckSupportedTemplateVersion(templateXml);
        if (exception != null)
        {
            throw exception;
        }
    }

    System.IO.Stream IUdDeviceTemplateProvider.LoadTemplateProgram()
    {
        // Each call creates a new stream over the named resource and keeps no reference to it, so
        // the caller owns and disposes it.
        return new LoaderStream(@"PanelManager.DL500s.TemplateProgram.xslt");
    }

    System.IO.Stream IUdDeviceTemplateProvider.LoadTemplateToReportTranslator()
    {
        return new LoaderStream(@"PanelManager.DL500s.ConfigTranslation.xslt");
    }

    System.IO.Stream IUdDeviceTemplateProvider.LoadTemplateToDeltaReportTranslator()
    {
        return new LoaderStream(@"PanelManager.DL500s.ConfigDeltaTranslation.xslt");
    }

    System.IO.Stream IUdDeviceTemplateProvider.LoadHtmlTranslator()
    {
        return new LoaderStream(@"PanelManager.DL500s.HtmlTranslation.xslt");
    }

    string IUdDeviceTemplateProvider.TranslateValue(string key, string value)
    {
        return this.translator.FormatValue(key, value);
    }

    string IUdDeviceTemplateProvider.GetResourceString(string key)
    {
        return CultureResources.GetString(key);
    }
}
