using System;

namespace ZalvaRel.IoC
{
  /// <summary>
  /// Typed look-ups over IServiceProvider.GetService. A null service counts as not available.
  /// </summary>
  public static class ServiceProviderExtensions
  {
    /// <summary>
    /// Throws when the service is not available.
    /// </summary>
    public static T Resolve<T>(this IServiceProvider provider)
    {
      object service = provider.GetService(typeof(T));
      if (service is T)
        return (T)service;
      throw new NotSupportedException("The service " + typeof(T).Name + " is not available");
    }

    public static T GetRequiredService<T>(this IServiceProvider provider)
    {
      return provider.Resolve<T>();
    }

    public static bool TryResolve<T>(this IServiceProvider provider, out T service)
    {
      object value = provider.GetService(typeof(T));
      if (value is T)
      {
        service = (T)value;
        return true;
      }
      service = default(T);
      return false;
    }
  }
}
