/*
 * Wraps a parameterless delegate as an IServiceFactory and ignores the provider passed to
 * CreateService.
 */
using System;

internal sealed class ServiceFactory<T> : IServiceFactory {
	readonly Func<T> factory;

	internal ServiceFactory(Func<T> factory) {
		this.factory = factory;
	}

	object IServiceFactory.CreateService(IServiceProvider provider) {
		return factory();
	}
}
