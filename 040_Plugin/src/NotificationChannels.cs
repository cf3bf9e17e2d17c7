using System;
using System.Collections.Generic;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;

internal sealed class NotificationChannels : IUdSmartNotyficationChannels
{
	private readonly IUdDbConnectionFactory dbFactory;

	internal NotificationChannels(IUdDbConnectionFactory dbFactory)
	{
		this.dbFactory = dbFactory;
	}

	/// <summary>
	/// Only the URL is resolved here; the database factory is used by GetChannels.
	/// </summary>
	string IUdSmartNotyficationChannels.FormatMessage(Uri connectorAddress, string message)
	{
		return PanelUrlResolver.ResolveUrl(connectorAddress, message);
	}

	/// <summary>
	/// The firmware update address, read over the plug-in's own database factory (as IXRIREL's).
	/// </summary>
	IEnumerable<Uri> IUdSmartNotyficationChannels.GetChannels(string databaseConnectionContext)
	{
		return new PanelUrlResolver(() => dbFactory.CreateConnection()).EnumerateUrls();
	}
}
