/*
 * Sends one request over a panel connection and records whether the expected reply id came back.
 * CreateResult hands out a new PendingMessageQueue only after a successful probe, and null
 * otherwise.
 */
using System;
using Ace;
using ZENBEZA.Panel.Connection;

internal sealed class ConnectionProbe
{
	private bool isAvailable;

	internal void Probe(PanelConnection connection)
	{
		// The flag is reset first, so enabled diagnostics or a failed message creation both leave
		// the probe unsuccessful.
		isAvailable = false;
		if (connection.IsDiagnosticsEnabled())
		{
			return;
		}
		IMessage request;
		try
		{
			request = connection.CreateMessage(StringResolver.Lookup(1061049273));
		}
		catch (Exception)
		{
			return;
		}
		if (connection.EndReceiveMessage(connection.BeginSendMessage(request, null)).Info.Id == StringResolver.Lookup(1061049247))
		{
			isAvailable = true;
		}
	}

	internal PendingMessageQueue CreateResult()
	{
		if (!isAvailable)
		{
			return null;
		}
		return new PendingMessageQueue();
	}
}
