using System.Data;
using System.IO;
using SYTELOR.Config;
using SYTELOR.PanelManager;
using SYTELOR.Utilities;
using ZalvaRel.Templates;

/// <summary>Ud template provider</summary>
internal sealed class TemplateProvider : IUdDeviceTemplateProvider
{
   #region Constructors
   /// <summary>Initializes a new instance of the TemplateProvider class</summary>
   /// <param name="valTranslator">Value translator</param>
   internal TemplateProvider(IValueTranslator valTranslator)
   {
      _valueTranslator = valTranslator;
   }
   #endregion

   #region Fields
   private readonly IValueTranslator _valueTranslator;
   #endregion

   #region Methods
   /// <summary>Checks the template version using the specified builder name</summary>
   /// <param name="connection">The connection</param>
   /// <param name="builderName">The builder name</param>
   /// <param name="templateVersion">The template version</param>
   /// <exception cref="FileLoadException">Generated exception</exception>
   void IUdDeviceTemplateProvider.CheckTemplateVersion(IDbConnection connection, string builderName,
         string templateVersion)
   {
      // A foreign builder name always fails with the mismatch message; only a matching builder has
      // its version checked, which yields null when supported.
      var ex = builderName != ConfigurationString.name
            ? new FileLoadException(ResourceStrings.GetVersionMismatchMessage())
            : PanelManager.CheckSupportedTemplateVersion(templateVersion);

      // The exception is built first and thrown here, so both checks share one throw point.
      if (ex != null)
         throw ex;
   }

   /// <summary>Loads the template program</summary>
   /// <returns>System.IO.Stream</returns>
   Stream IUdDeviceTemplateProvider.LoadTemplateProgram()
   {
      // Each call opens a new stream; the caller must dispose it.
      return new LoaderStream("template");
   }

   /// <summary>Loads the template to report translator</summary>
   /// <returns>System.IO.Stream</returns>
   Stream IUdDeviceTemplateProvider.LoadTemplateToReportTranslator()
   {
      return new LoaderStream("templatetoreport.xml");
   }

   /// <summary>Loads the template to delta report translator</summary>
   /// <returns>System.IO.Stream</returns>
   Stream IUdDeviceTemplateProvider.LoadTemplateToDeltaReportTranslator()
   {
      // The delta report deliberately uses the same translator resource as the full report.
      return new LoaderStream("templatetoreport.xml");
   }

   /// <summary>Loads the HTML translator</summary>
   /// <returns>System.IO.Stream</returns>
   Stream IUdDeviceTemplateProvider.LoadHtmlTranslator()
   {
      return new LoaderStream("tabletohtml.xml");
   }

   /// <summary>Translate the value with specified rawId and doslist text.</summary>
   string IUdDeviceTemplateProvider.TranslateValue(string dosListText, string rawId)
   {
      // Formatting is delegated entirely to the injected translator.
      return _valueTranslator.FormatValue(dosListText, rawId);
   }

   /// <summary>
   /// Lookups go to CultureResources, not the ResourceStrings class used elsewhere in this plug-in.
   /// </summary>
   string IUdDeviceTemplateProvider.GetResourceString(string resourceName) => CultureResources.GetString(resourceName);
   #endregion
}
