using System.Collections.Generic;

namespace ZalvaRel.Export
{
  /// <summary>
  /// Provides access to information about a DB4000 device.
  /// </summary>
  public interface IUdAppDeviceDataReader
  {

    /// <summary>
    /// Contains the general database connection string to the device.
    /// </summary>
    string ConnectionString { get; }

    /// <summary>
    /// Contains the identification of the device.
    /// </summary>
    string Account { get; }

    /// <summary>
    /// Contains the name or description of the device.
    /// </summary>
    string Name { get; }

    /// <summary>
    /// Contains the location of the device (a building).
    /// </summary>
    string Location { get; }

    /// <summary>
    /// Location given as readable text, set apart from the plain Location value.
    /// </summary>
    string DescriptiveLocation { get; }

    /// <summary>
    /// Provides access to the list of connections to the device.
    /// </summary>
    /// <returns>The list of connections defined as a sequence of <see cref="IUdAppDeviceConnectionInfo"/> objects.</returns>
    IEnumerable<IUdAppDeviceConnectionInfo> EnumConnections();

  }

}
