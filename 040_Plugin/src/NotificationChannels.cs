using System;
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
	/// Only the URL is resolved here; the database factory is held but not used by this member.
	/// </summary>
	string IUdSmartNotyficationChannels.FormatMessage(Uri connectorAddress, string message)
	{
		return PanelUrlResolver.ResolveUrl(connectorAddress, message);
	}
}
