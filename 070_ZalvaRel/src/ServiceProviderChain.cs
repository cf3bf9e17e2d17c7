/*
 * Resolves a service from a per-type factory table keyed by the exact requested type, passing this
 * chain to the factory so it can resolve its own dependencies here. Unregistered types go to the
 * parent, or give null when there is none.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 型ごとの生成関数でサービスを返し、見つからない場合は親のサービスプロバイダに委ねる実装クラスです。
/// </summary>
internal sealed class ServiceProviderChain : IServiceProvider
{
	private readonly IServiceProvider Parent;
	private readonly IDictionary<Type, Func<IServiceProvider, Object>> getServicePerType;

	internal ServiceProviderChain(IServiceProvider parent, IDictionary<Type, Func<IServiceProvider, Object>> getServicePerType)
	{
		this.Parent = parent;
		this.getServicePerType = getServicePerType;
	}

	Object IServiceProvider.GetService(Type serviceType)
	{
		Func<IServiceProvider, Object> getServiceGeneric;
		return this.getServicePerType.TryGetValue(serviceType, out getServiceGeneric)
			? getServiceGeneric((IServiceProvider)this)
			: Parent?.GetService(serviceType);
	}
}
