/*
 * Serves the template files, checks and strings that a UD device template loader asks for through
 * IUdDeviceTemplateProvider. The checks and resource names come from static members of
 * PanelManager, and value formatting is handed to the translator passed in at construction.
 */
using System;
using System.Data;
using System.IO;
using ZalvaRel.Templates;
using Classic.Config;
using Classic.Utilities;

internal sealed class TemplateProvider : IUdDeviceTemplateProvider
{
    private readonly IValueTranslator _translator;
    internal TemplateProvider(IValueTranslator translator) { _translator = translator; }
    /// <summary>
    /// Fails before the version check when the identifier differs; the comparison is ordinal and so
    /// case-sensitive.
    /// </summary>
    void IUdDeviceTemplateProvider.CheckTemplateVersion(IDbConnection database, string templateIdentifier, string version)
    {
        if (!StringComparer.Ordinal.Equals(Classic.PanelManager.PanelManager.UdPanelTemplateIdentifier, templateIdentifier))
            throw new FileLoadException(ResourceStrings.MismatchedTemplateName());
        // The version check returns an exception rather than throwing it, and null means the
        // version is supported.
        var ex = Classic.PanelManager.PanelManager.CheckSupportedTemplateVersion(version);
        if (ex != null) throw ex;
    }
    /// <summary>
    /// Each call opens a new LoaderStream over the named resource.
    /// </summary>
    Stream IUdDeviceTemplateProvider.LoadTemplateProgram() { return new LoaderStream(Classic.PanelManager.PanelManager.UdPanelTemplateProgramResource); }
    Stream IUdDeviceTemplateProvider.LoadTemplateToReportTranslator() { return new LoaderStream(Classic.PanelManager.PanelManager.UdPanelReportTranslatorResource); }
    /// <summary>
    /// Uses the same resource as the plain report translator.
    /// </summary>
    Stream IUdDeviceTemplateProvider.LoadTemplateToDeltaReportTranslator() { return new LoaderStream(Classic.PanelManager.PanelManager.UdPanelReportTranslatorResource); }
    Stream IUdDeviceTemplateProvider.LoadHtmlTranslator() { return new LoaderStream(Classic.PanelManager.PanelManager.LegacyUdPanelHtmlTranslatorResource); }
    string IUdDeviceTemplateProvider.TranslateValue(string value, string code) { return _translator.FormatValue(value, code); }
    string IUdDeviceTemplateProvider.GetResourceString(string key) { return CultureResources.GetString(key); }
}
