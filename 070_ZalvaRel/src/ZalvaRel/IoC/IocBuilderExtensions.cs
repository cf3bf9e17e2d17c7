using System;
using System.Linq;
using System.Reflection;

namespace ZalvaRel.IoC
{
  /// <summary>
  /// Registration forms over IIocBuilder.RegisterBuilder. Register builds a new service on every
  /// request, RegisterSingle builds it once (LazyValue), RegisterWeak keeps it while someone holds it
  /// (CachedServiceSource). Every method returns the builder so calls chain.
  /// </summary>
  public static class IocBuilderExtensions
  {
    public static IIocBuilder Register<T>(this IIocBuilder builder, Func<IServiceProvider, T> factory)
    {
      return builder.Add<T>(new ProviderServiceFactory<T>(factory));
    }

    public static IIocBuilder Register<T>(this IIocBuilder builder, Func<T> factory)
    {
      return builder.Add<T>(new ProviderServiceFactory<T>(provider => factory()));
    }

    public static IIocBuilder Register<TService, TImplementation>(this IIocBuilder builder, Func<IServiceProvider, TImplementation> factory) where TImplementation : TService
    {
      return builder.Add<TService>(new ProviderServiceFactory<TService>(provider => factory(provider)));
    }

    /// <summary>
    /// Builds T through its constructor, each of whose parameters is a service (as
    /// 015's RegisterWeak&lt;UdDeviceTemplateManager&gt;() after its IUdDeviceTemplateProvider).
    /// </summary>
    public static IIocBuilder Register<T>(this IIocBuilder builder)
    {
      return builder.Add<T>(new ServiceFactory<T>(typeof(T), ConstructorServices(typeof(T))));
    }

    public static IIocBuilder RegisterSingle<T>(this IIocBuilder builder, Func<IServiceProvider, T> factory)
    {
      return builder.Add<T>(new LazyValue(new ProviderServiceFactory<T>(factory)));
    }

    public static IIocBuilder RegisterSingle<T>(this IIocBuilder builder, Func<T> factory)
    {
      return builder.Add<T>(new LazyValue(new ProviderServiceFactory<T>(provider => factory())));
    }

    public static IIocBuilder RegisterSingle<T>(this IIocBuilder builder)
    {
      return builder.Add<T>(new LazyValue(new ServiceFactory<T>(typeof(T), ConstructorServices(typeof(T)))));
    }

    public static IIocBuilder RegisterSingle<T>(this IIocBuilder builder, Type type, params object[] arguments)
    {
      return builder.Add<T>(new LazyValue(new ServiceFactory<T>(type, arguments)));
    }

    public static IIocBuilder RegisterWeak<T>(this IIocBuilder builder, Func<IServiceProvider, T> factory)
    {
      return builder.Add<T>(new CachedServiceSource(new ProviderServiceFactory<T>(factory)));
    }

    public static IIocBuilder RegisterWeak<T>(this IIocBuilder builder, Func<T> factory)
    {
      return builder.Add<T>(new CachedServiceSource(new ProviderServiceFactory<T>(provider => factory())));
    }

    public static IIocBuilder RegisterWeak<T>(this IIocBuilder builder)
    {
      return builder.Add<T>(new CachedServiceSource(new ServiceFactory<T>(typeof(T), ConstructorServices(typeof(T)))));
    }

    public static IIocBuilder RegisterWeak<T>(this IIocBuilder builder, Type type, params object[] arguments)
    {
      return builder.Add<T>(new CachedServiceSource(new ServiceFactory<T>(type, arguments)));
    }

    public static IIocBuilder RegisterInstance<T>(this IIocBuilder builder, T instance)
    {
      builder.RegisterBuilder(typeof(T), provider => instance);
      return builder;
    }

    /// <summary>
    /// The concrete builder stays typed as IocBuilder, for callers that keep it in such a variable.
    /// </summary>
    public static IocBuilder RegisterInstance<T>(this IocBuilder builder, T instance)
    {
      builder.RegisterBuilder(typeof(T), provider => instance);
      return builder;
    }

    /// <summary>
    /// Exposes the service registered as TImplementation under TService too: the request is passed
    /// on to TImplementation, so a single instance stays one instance under both types.
    /// </summary>
    public static IIocBuilder RegisterCast<TService, TImplementation>(this IIocBuilder builder)
    {
      builder.RegisterBuilder(typeof(TService), provider => (TService)(object)provider.Resolve<TImplementation>());
      return builder;
    }

    /// <summary>
    /// The parameter types of the type's constructor with the most parameters, public or internal
    /// as ServiceFactory binds them; none for a type without one.
    /// </summary>
    private static object[] ConstructorServices(Type type)
    {
      return type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).OrderByDescending(constructor => constructor.GetParameters().Length)
        .Select(constructor => constructor.GetParameters().Select(parameter => (object)parameter.ParameterType).ToArray())
        .FirstOrDefault() ?? new object[0];
    }

    private static IIocBuilder Add<T>(this IIocBuilder builder, IServiceFactory factory)
    {
      builder.RegisterBuilder(typeof(T), factory.CreateService);
      return builder;
    }
  }
}
