using System;
using System.Collections.Generic;

namespace ZalvaRel.IoC
{
  /// <summary>
  /// Collects the builders registered per type; the provider made from them asks the parent for
  /// every type not registered here.
  /// </summary>
  public sealed class IocBuilder : IIocBuilder
  {
    private readonly IServiceProvider parent;
    private readonly Dictionary<Type, Func<IServiceProvider, object>> builders = new Dictionary<Type, Func<IServiceProvider, object>>();

    private IocBuilder(IServiceProvider parent)
    {
      this.parent = parent;
    }

    public static IocBuilder Create()
    {
      return new IocBuilder(null);
    }

    public static IocBuilder Create(IServiceProvider parent)
    {
      return new IocBuilder(parent);
    }

    /// <summary>
    /// A later registration of the same type replaces the earlier one.
    /// </summary>
    public void RegisterBuilder(Type type, Func<IServiceProvider, object> builder)
    {
      builders[type] = builder;
    }

    public IServiceProvider ToServiceProvider()
    {
      return new ServiceProviderChain(parent, new Dictionary<Type, Func<IServiceProvider, object>>(builders));
    }
  }
}
