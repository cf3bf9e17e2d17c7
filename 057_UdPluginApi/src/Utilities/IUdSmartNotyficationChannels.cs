/*
 * Lists channel URIs for a database connection context and formats notification text for one
 * channel.
 */
using System;
using System.Collections.Generic;

namespace UdPluginApi.Utilities
{
    public interface IUdSmartNotyficationChannels
    {
        IEnumerable<Uri> GetChannels(string DatabaseConnectionContext);

        string FormatMessage(Uri channel, string notificationText);
    }
}
