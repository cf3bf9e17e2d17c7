/*
 * Chooses a protocol handler for a request by comparing the request id's second-level node with
 * three looked-up strings. The first string that matches decides the handler type.
 */
using System;
using System.Globalization;
using Ace.Ats;

internal static class ConnectionFactory
{
    internal static IActionDecorator CreateHandler(DeviceContext context, AtsDgpDevice device, string requestId)
    {
        ProtocolSelector id = new ProtocolSelector(requestId);
        string group = id.GetSecondLevelNode();
        if (group == ResourceLookup.GetString(42277893))
            return new StandardProtocolHandler(context, device);

        if (group == ResourceLookup.GetString(42277914))
            return new AlternateProtocolHandler(context, device);

        if (group == ResourceLookup.GetString(42278127))
            return new LegacyProtocolHandler(context, device);

        // An id whose node matches none of the three strings gets no handler and fails here.
        throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture, "Invalid requestId: {0}", requestId));
    } // end of CreateHandler
} // end of ConnectionFactory
