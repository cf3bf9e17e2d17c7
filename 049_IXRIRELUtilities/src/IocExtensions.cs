using ZalvaRel.Configuration;
using ZalvaRel.IoC;
using UdPluginApi.Utilities;

namespace IXRIREL.Utilities
{
	public static class IocExtensions
	{
		/// <summary>
		/// Weak registrations; TypeMaker needs the failure log, and the value translator needs a
		/// TypeMaker.
		/// </summary>
		public static IIocBuilder RegisterUtils(this IIocBuilder builder)
		{
			return builder
				.RegisterWeak<IValueTranslator>(pro =>
				                                new ValueTranslator(pro.GetRequiredService<TypeMaker>()))
				.RegisterWeak<TypeMaker>(pro =>
				              PanelModelData.GetFullTypeMaker(pro.GetRequiredService<IUdFailureLog>()));
		}
	}
}
