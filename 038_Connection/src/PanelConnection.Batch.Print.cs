/*
 * Queues one gang-status request for each input ordinal and each output ordinal of the connection,
 * and writes every answer as an XML element. Both kinds share the same request message, and the
 * handler chosen for each ordinal fixes the element name. For each answer the writer emits either
 * the logical id from the reply or the fault code and message.
 */
using System;
using System.Xml;
using Ace;
using Ace.Ats;

internal sealed class ChannelStatusWriter : DiscoveryTask
{
	internal ChannelStatusWriter(PanelDeviceCache cache, XmlWriter writer)
		: base(cache, writer, "$.PanelBatch")
	{
		IMessage request = CreateFactoryMessage("$.PanelReadGangInputStatus");

		int gincnt = (int)cache.GetConnection().GetPropertyOrDefault(
			"GangInputCount", typeof(Int32));

		int goutcnt = (int)cache.GetConnection().GetPropertyOrDefault(
			"GangOutputCount", typeof(Int32));

		// Ordinals run from 1 to the count inclusive; a count of 0 queues nothing.
		for (int ordinal = 1; ordinal <= gincnt; ordinal++)
		{
			PendingRequest print = new PendingRequest(false, true,
				ordinal, request, OnPrintInputs);

			AddRequest(print);
		}

		for (int ordinal = 1; ordinal <= goutcnt; ordinal++)
		{
			PendingRequest print = new PendingRequest(true, false,
				ordinal, request, OnPrintOutputs);

			AddRequest(print);
		}
	}

	private void OnPrintInputs(PendingRequest print,
		IMessage request, AtsFaultException exception)
	{
		OnPrint("$.PanelGangInput",
			print.GetDeviceId(), request, exception);
	}

	private void OnPrintOutputs(PendingRequest print,
		IMessage request, AtsFaultException exception)
	{
		OnPrint("$.PanelGangOutput",
			print.GetDeviceId(), request, exception);
	}

	private void OnPrint(String element, int ordinal,
		IMessage reply, AtsFaultException exception)
	{
		// A fault takes precedence over a reply; when both are null nothing is written.
		if (exception != null)
		{
			OnPrint(GetXmlWriter(), element, ordinal, exception);
		}
		else if (reply != null)
		{
			// Only a '$.PanelReadGangInputStatusReply' supplies the 'Data' value; any other reply
			// id leaves the LogicalId element empty.
			String id = "$.PanelReadGangInputStatusReply".Equals(reply.Info.Id)
				? (String)reply.GetProperty("Data", 0, typeof(String))
				: null;

			OnPrint(GetXmlWriter(), element, ordinal, id);
		}
	}

	private static void OnPrint(XmlWriter writer,
		String element, int ordinal, String id)
	{
		writer.WriteStartElement(element);

		writer.WriteElementString("Ordinal", ordinal.ToString());

		writer.WriteElementString("LogicalId", id);

		writer.WriteEndElement();
	}

	/// <summary>
	/// Writes the ordinal, then an Exception child holding the fault code as an attribute and the
	/// message as text.
	/// </summary>
	private static void OnPrint(XmlWriter writer,
		String element, int ordinal, AtsFaultException exception)
	{
		writer.WriteStartElement(element);

		writer.WriteElementString("Ordinal", ordinal.ToString());

		writer.WriteStartElement("Exception");

		writer.WriteAttributeString("code",
			exception.Code.ToString());

		writer.WriteValue(exception.Message);

		writer.WriteEndElement();

		writer.WriteEndElement();
	}
}
