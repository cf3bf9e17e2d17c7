/*
 * Wraps a factory so the first created service is cached and returned on later calls; when two
 * threads race, the losing instance is disposed and the winner kept. Dispose clears and disposes
 * the cached instance, so a later call creates a new one.
 */
using System;
using System.Threading;

/// <summary>
/// 内部のファクトリで生成したサービスを一度だけ生成して保持する委譲クラスです。
/// </summary>
internal sealed class LazyValue : IServiceFactory, IDisposable
{
	private readonly IServiceFactory provider1;
	private Object disposable;

	internal LazyValue(IServiceFactory provider)
	{
		this.provider1 = provider;
	}

	Object IServiceFactory.CreateService(IServiceProvider serviceProvider)
	{
		if (this.disposable == null)
		{
			Object instance = this.provider1.CreateService(serviceProvider);
			if (Interlocked.CompareExchange(ref this.disposable, instance, null) != null)
			{
				IDisposable d = instance as IDisposable;
				if (d != null)
				{
					d.Dispose();
				}
			}
		}
		return this.disposable;
	}

	void IDisposable.Dispose()
	{
		IDisposable d = Interlocked.Exchange(ref this.disposable, null) as IDisposable;
		if (d != null)
		{
			d.Dispose();
		}
	}
}
