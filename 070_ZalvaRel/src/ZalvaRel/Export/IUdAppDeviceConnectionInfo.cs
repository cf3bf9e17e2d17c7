using System;

namespace ZalvaRel.Export
{

  /// <summary>
  /// Provides access to information about a DB4000 device network address.
  /// </summary>
  public interface IUdAppDeviceConnectionInfo
  {

    /// <summary>
    /// Contains the URI of the device connection.
    /// </summary>
    Uri Uri { get; }

    /// <summary>
    /// Indicates that the connection is the default (preferred) connection to the device.
    /// </summary>
    bool Default { get; }

    /// <summary>
    /// Indicates that the connection will be opened by the device. 
    /// </summary>
    bool OHCallback { get; }

    /// <summary>
    /// Contains an optional description of the connection.
    /// </summary>
    string Description { get; }

  }

}
