using ZENBEZA.Utilities;
using ZalvaRel.IoC;
using ZalvaRel.Templates;

namespace ZENBEZA.PanelManager
{
	/// <summary>
	/// The panel manager's registrations in the plug-in's container (joined from EvteTix's, 015):
	/// the family's template provider and the template manager over it.
	/// </summary>
	public static class IocExtensions
	{
		public static IIocBuilder RegisterPanelManager(this IIocBuilder builder)
		{
			return builder.RegisterWeak<IUdDeviceTemplateProvider>(p => new TemplateProvider(p.Resolve<IValueTranslator>()))
				.RegisterWeak<UdDeviceTemplateManager>();
		}
	}
}
