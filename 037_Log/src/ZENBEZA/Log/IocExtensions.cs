/*
 * Registers a factory-created EventClassificationMap as IEventClassificationMap through the
 * builder's RegisterWeak.
 */
using ZENBEZA.Log.Api;
using ZalvaRel.IoC;

namespace ZENBEZA.Log
{
	public static class IocExtensions
	{
		public static IIocBuilder RegisterLog(this IIocBuilder builder)
		{
			return builder.RegisterWeak<IEventClassificationMap>(() => new EventClassificationMap());
		}
	}
}
