/*
 * Adapts a delegate that receives the requesting IServiceProvider into an IServiceFactory, calling
 * it on every CreateService.
 */
using System;

internal sealed class ProviderServiceFactory<T> : IServiceFactory {
	readonly Func<IServiceProvider, T> factory;

	internal ProviderServiceFactory(Func<IServiceProvider, T> factory) {
		this.factory = factory;
	}

	object IServiceFactory.CreateService(IServiceProvider provider) {
		return factory(provider);
	}
}
