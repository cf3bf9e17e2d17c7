using System;
using System.Data;
using System.IO;

namespace ZalvaRel.Templates
{

  /// <summary>
  /// Applies special behavior to the device data template system.
  /// </summary>
  [Flags]
  public enum UdDeviceTemplateOptions
  {
    /// <summary>
    /// Specifies that no special device data template operations are requested.
    /// </summary>
    None = 0,
    /// <summary>
    /// Specifies that the device template system must not include any sesnsitive data when
    /// exporting device data to distant template instances.
    /// </summary>
    DisableExportSensitiveData = 1,
    /// <summary>
    /// Export of a device with its data (CDC4's device file).
    /// </summary>
    Device = 2,
    /// <summary>
    /// Export of a device as an empty template (CDC4's template file).
    /// </summary>
    Template = 4,
    /// <summary>
    /// BraleNix (009): a device exported in the native file with the utility's variables.
    /// </summary>
    UdVars = 8,
    /// <summary>
    /// BraleNix (009): a device exported to its device file with the plug-in's variables.
    /// </summary>
    PlugInVars = 16,
    /// <summary>
    /// EvteTix's name for the template export (010).
    /// </summary>
    TemplateOnly = Template,
    /// <summary>
    /// ZENBEZA's (040) export of a panel with its RF items, without or with its configuration.
    /// </summary>
    ExportPanelWithRfiWithoutConfig = Template,
    ExportPanelWithRfiWithConfig = Device,
    // IXRIREL (001): export from the device's data, or from the model (template).
    InfoFromDevice = Device,
    FromModel = Template
  }

  /// <summary>
  /// Supplies the template version check, the transform streams and the resource text for device
  /// data templates.
  /// </summary>
  public interface IUdDeviceTemplateProvider
  {
    /// <summary>
    /// Checks that the stored template version fits the given family and version.
    /// </summary>
    void CheckTemplateVersion(IDbConnection databaseConnection, string family, string templateVersion);

    /// <summary>
    /// Each Load method returns a new stream, and the caller owns it and must dispose it.
    /// </summary>
    Stream LoadTemplateProgram();

    Stream LoadTemplateToReportTranslator();

    Stream LoadTemplateToDeltaReportTranslator();

    Stream LoadHtmlTranslator();

    /// <summary>
    /// Replaces format markers in the format string by its desription based on the specified deviced description. 
    /// </summary>
    string TranslateValue(string format, string value);

    /// <summary>
    /// Looks up localized text by its identifier.
    /// </summary>
    string GetResourceString(string identifier);

  }
}
