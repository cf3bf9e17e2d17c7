using System;
using UdPluginApi;

namespace ZalvaRel.IoC
{
  /// <summary>
  /// This interface holds implemented IoC connections between object types and his implementations.
  /// </summary>
  public interface IIocBuilder
  {
    /// <summary>
    /// Registers concrete object constructor method when type of the object is known type.
    /// </summary>
    /// <param name="type"> Specify explicit type of the builder.</param>
    /// <param name="builder">The function to create the object of type type.</param>
    void RegisterBuilder(Type type, Func<IServiceProvider, object> builder);

    /// <summary>
    /// Creates IServiceProvider object based on registered builders.
    /// </summary>
    /// <returns> The service provider created.</returns>
    IServiceProvider ToServiceProvider();
  }
}
