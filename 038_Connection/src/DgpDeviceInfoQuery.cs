/*
 * Builds a two-entry DGP device request from one database row. The row's columns are copied in two
 * groups of six into the same message properties at index 1 and at index 2, using the base class's
 * address, integer and binary readers. Replies are rejected.
 */
using System;
using System.Data;
using Ace;
using Ace.Ats;
using ZENBEZA.Config;

internal sealed class DgpDeviceInfoQuery : DeviceCommand
{
	/// <summary>
	/// Passes the request name and both continuations to the base unchanged.
	/// </summary>
	internal DgpDeviceInfoQuery(IDatabaseContext database, AtsDgpDevice device, Action onAbort, Action next)
		: base(database, device, StringResolver.Lookup(1061116354), onAbort, next)
	{
	}

	protected internal override void BuildRequest(IMessage message)
	{
		// The message holds two entries, which are filled at indexes 1 and 2 from separate column
		// groups.
		message.Count = 2;
		using (IDbCommand command = CreateCommand2())
		{
			command.CommandText = StringResolver.Lookup(1061116474);
			// The query is filtered by one integer parameter whose value comes from
			// GetQueryResult.
			AddIntParameter(command, StringResolver.Lookup(1061114460)).Value = GetQueryResult();
			using (IDataReader reader = command.ExecuteReader())
			{
				// Only the first row is used. If there is no row, building aborts with an
				// exception.
				if (!reader.Read())
				{
					throw new InvalidOperationException(StringResolver.Lookup(1061114446));
				}
				ReadAddressFromInt(reader, StringResolver.Lookup(1061116563), message, StringResolver.Lookup(1061036707), 1);
				ReadIntField(reader, StringResolver.Lookup(1061116548), message, StringResolver.Lookup(1061116659), 1);
				ReadIntField(reader, StringResolver.Lookup(1061116664), message, StringResolver.Lookup(1061049600), 1);
				ReadIntField(reader, StringResolver.Lookup(1061116631), message, StringResolver.Lookup(1061116612), 1);
				ReadBinaryFromString(reader, StringResolver.Lookup(1061116723), message, StringResolver.Lookup(1061116707), 1);
				ReadIntField(reader, StringResolver.Lookup(1061116713), message, StringResolver.Lookup(1061116697), 1);
				// The second group writes the same six message properties as the first, now at
				// index 2 and from different columns.
				ReadAddressFromInt(reader, StringResolver.Lookup(1061116687), message, StringResolver.Lookup(1061036707), 2);
				ReadIntField(reader, StringResolver.Lookup(1061116784), message, StringResolver.Lookup(1061116659), 2);
				ReadIntField(reader, StringResolver.Lookup(1061116783), message, StringResolver.Lookup(1061049600), 2);
				ReadIntField(reader, StringResolver.Lookup(1061116766), message, StringResolver.Lookup(1061116612), 2);
				ReadBinaryFromString(reader, StringResolver.Lookup(1061116747), message, StringResolver.Lookup(1061116707), 2);
				ReadIntField(reader, StringResolver.Lookup(1061116859), message, StringResolver.Lookup(1061116697), 2);
			}
		}
	}

	/// <summary>
	/// Any response delivered here throws, with the message text taken from CultureResources.
	/// </summary>
	protected internal override void OnReceiving(IMessage response)
	{
		throw new InvalidOperationException(CultureResources.GetString(StringResolver.Lookup(1061049358)));
	}
}
