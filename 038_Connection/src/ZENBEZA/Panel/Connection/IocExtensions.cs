using System;
using ZalvaRel.IoC;

namespace ZENBEZA.Panel.Connection;

/// <summary>IoC container definition registration helper.</summary>
public static partial class IocExtensions
{
	/// <summary>Registration helper.</summary>
	public static IIocBuilder RegisterPanelConnection(this IIocBuilder builder)
		=> builder.RegisterSingle<IMessageFactoryProvider>(IocDelegateCache.IrFactory ?? (IocDelegateCache.IrFactory = IocDelegateCache.Instance.CreateMessageFactoryProvider))
			.RegisterSingle<IEntryLookup>(IocDelegateCache.CiFactory ?? (IocDelegateCache.CiFactory = IocDelegateCache.Instance.CreateEntryLookup))
			.RegisterSingle<ISessionFactory>(IocDelegateCache.LpFactory ?? (IocDelegateCache.LpFactory = IocDelegateCache.Instance.CreateSessionFactory))
			.RegisterWeak<IMessageStatusReader>(IocDelegateCache.LmFactory ?? (IocDelegateCache.LmFactory = IocDelegateCache.Instance.CreateMessageStatusReader))
			.RegisterWeak<INamedIndexLookup>(IocDelegateCache.FcFactory ?? (IocDelegateCache.FcFactory = IocDelegateCache.Instance.CreateNamedIndexLookup))
			.RegisterWeak<IControlFactory>(IocDelegateCache.AwFactory ?? (IocDelegateCache.AwFactory = IocDelegateCache.Instance.CreateControlFactory))
			.RegisterWeak<IPayloadProcessor>(IocDelegateCache.GrFactory ?? (IocDelegateCache.GrFactory = IocDelegateCache.Instance.CreatePayloadProcessor))
			.Register<IIndexedValues>(IocDelegateCache.CfFactory ?? (IocDelegateCache.CfFactory = IocDelegateCache.Instance.CreateIndexedValues))
#if QUERY_EXECUTOR // nothing in the tree resolves IQueryExecutor, and its implementation is in no part
			.Register<IQueryExecutor>(IocDelegateCache.KcFactory ?? (IocDelegateCache.KcFactory = IocDelegateCache.Instance.CreateQueryExecutor))
#endif
			;

	[Serializable]
	private sealed partial class IocDelegateCache
	{
		/// <summary>
		/// Each delegate is built once, on the first registration call, from a method bound to the
		/// shared Instance. Later calls reuse the stored delegate instead of making a new one.
		/// </summary>
		public static Func<IServiceProvider, IMessageFactoryProvider> IrFactory;
		public static Func<IEntryLookup> CiFactory;
		public static Func<ISessionFactory> LpFactory;
		public static Func<IMessageStatusReader> LmFactory;
		public static Func<INamedIndexLookup> FcFactory;
		public static Func<IControlFactory> AwFactory;
		public static Func<IPayloadProcessor> GrFactory;
		public static Func<IServiceProvider, IIndexedValues> CfFactory;
		public static Func<IQueryExecutor> KcFactory;

		public static readonly IocDelegateCache Instance = new IocDelegateCache();

		public IocDelegateCache()
		{
		}
	}
}
