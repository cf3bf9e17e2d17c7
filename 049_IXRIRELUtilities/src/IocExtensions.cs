using ZalvaRel.Configuration;
using ZalvaRel.IoC;

namespace IXRIREL.Utilities
{
	public static class IocExtensions
	{
		/// <summary>
		/// Weak registrations; TypeMaker needs a KeylogicDevice, and the value translator needs a
		/// TypeMaker.
		/// </summary>
		public static IIocBuilder RegisterUtils(this IIocBuilder builder)
		{
			return builder
				.RegisterWeak<IValueTranslator>(pro =>
				                                new VValueTranslator(pro.GetRequiredService<TypeMaker>()))
				.RegisterWeak<TypeMaker>(pro =>
				              new TypeMaker(pro.GetRequiredService<KeylogicDevice.KeylogicDevice>()));
		}
	}
}
