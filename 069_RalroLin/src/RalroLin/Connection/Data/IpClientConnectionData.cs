/*
 * Gives IP-based connection data static checks that reject host names that are not IPv4, IPv6 or
 * DNS names and ports outside the endpoint range, throwing ArgumentOutOfRangeException in both
 * cases, plus a helper that wraps IPv6 literals in brackets.
 */
using System;
using System.Net;

namespace RalroLin.Connection.Data
{
    public abstract class IpClientConnectionData : ClientConnectionData
    {
        protected IpClientConnectionData()
        {
        }

        protected internal static string AdjustIPv6(string address)
        {
            // Reads the first character, so an empty string throws, "::1" becomes "[::1]", and
            // "[::1]" comes back unchanged.
            return address[0] == '[' ? address : $"[{address}]";
        }

        protected internal static UriHostNameType CheckAddress(string address)
        {
            if (address == null)
                throw new ArgumentNullException(nameof(address));

            var type = Uri.CheckHostName(address);

            // Basic and Unknown host types fail this check.
            if (type != UriHostNameType.IPv4
                &&
                type != UriHostNameType.IPv6
                &&
                type != UriHostNameType.Dns)
            {
                throw new ArgumentOutOfRangeException(nameof(address), address, Constants.HostnameNotValidMessage);
            }

            return type;
        }

        protected internal static void CheckPort(int port)
        {
            // The accepted range runs from 0 to 65535 inclusive.
            if (port < IPEndPoint.MinPort || port > IPEndPoint.MaxPort)
                throw new ArgumentOutOfRangeException(nameof(port), port, String.Format(Constants.PortNotInValidRangeMessage, IPEndPoint.MinPort, IPEndPoint.MaxPort));
        }
    }
}
