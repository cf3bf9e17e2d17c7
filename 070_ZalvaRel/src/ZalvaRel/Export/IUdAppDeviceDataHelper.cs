using System;
using System.IO;

namespace ZalvaRel.Export
{
  /// <summary>
  /// Provides utilities for importing UD application data.
  /// </summary>
  public interface IUdAppDeviceDataHelper
  {

    /// <summary>
    /// Reads the device informations from a .ud-app stream.
    /// </summary>
    /// <param name="input">The .ud-app stream to read.</param>
    /// <returns>An <see cref="IUdAppDeviceDataReader"/> object that provides access to device information.</returns>
    IUdAppDeviceDataReader Read(Stream input);

    /// <summary>
    /// Gets the TCP/IP address based on a device connection URI.
    /// </summary>
    /// <param name="uri">The device connection URI.</param>
    /// <param name="address">The resulting TCP/IP address.</param>
    /// <param name="port">The resulting TCP/IP port number.</param>
    /// <returns>Returns true if the URI could be converted; otherwise returns false.</returns>
    bool TryGetTcpIpAddress(Uri uri, out string address, out int port);

    /// <summary>
    /// Gets the UDP/IP address based on a DB4K UDP connection URI.
    /// </summary>
    /// <remarks>
    /// Compatible UD UDP device connection URIs are:
    /// 
    /// * Legacy UD TVO_3.x device connection: ud://host:port1&NetInfo=hexunderscore_of-netadd-address;udp:host:port2:port1
    /// 
    /// * New direct style: dtu://host:txPort:rxPort.
    /// </remarks>
    /// <param name="uri">The device connection URI.</param>
    /// <param name="address">The resulting TCP/IP address.</param>
    /// <param name="txPort">The resulting outboung UDP/IP port number.</param>
    /// <param name="rxPort">The resulting inboung UDP/IP port number.</param>
    /// <returns>Returns true if the URI could be converted; otherwise returns false.</returns>
    bool TryGetUdpIpAddress(Uri uri, out string address, out int txPort, out int rxPort);

  }
}
