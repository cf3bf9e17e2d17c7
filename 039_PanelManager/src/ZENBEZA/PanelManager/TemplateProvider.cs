using System.Data;
using System.IO;
using ZENBEZA.Config;
using ZENBEZA.Utilities;
using ZalvaRel.Templates;

namespace ZENBEZA.PanelManager
{
	/// <summary>
	/// The family's device templates for the template manager (joined from EvteTix's, 015). The
	/// ZENBEZA template tag is not in the tree, so only the template's version is checked.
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
			System.Exception exception = PanelManager.CheckSupportedTemplateVersion(templateVersion);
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
