/*
 * Loads from XML which message ids belong to which response groups, and under which protocol
 * versions, then answers membership and comparison queries from those tables. The constructor
 * parses two sections in a fixed order. Schema-set entries fill propertiesByMessage and
 * schemaProperty; supported-message entries then fill messagesBySchema, schemaByName and
 * displayNameByMessage, and a temporary dictionary lets equal id lists share one array. Queries
 * ask AssertMessage for a version range, expand a single generated group name through
 * schemaByName, and binary-search the sorted member arrays.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;

using Ace;

using ZENBEZA.Utilities;

internal sealed class ProtocolRuleSet : IMessageReader
{
	/// <summary>
	/// Maps a message id to its sorted member array, or to a one-element array holding a generated
	/// group name that schemaByName expands.
	/// </summary>
	private readonly IDictionary<string, string[]> messagesBySchema = new System.Collections.Generic.Dictionary<String, String[]>(StringComparer.Ordinal);
	private readonly IDictionary<string, string[]> schemaByName = new System.Collections.Generic.Dictionary<String, String[]>(StringComparer.Ordinal);
	/// <summary>
	/// Maps a message id to the property names whose int values ReadAlternateText joins.
	/// </summary>
	private readonly IDictionary<string, string[]> propertiesByMessage = new System.Collections.Generic.Dictionary<String, String[]>(StringComparer.Ordinal);
	private readonly IDictionary<String, string> displayNameByMessage = new System.Collections.Generic.Dictionary<String, String>(StringComparer.Ordinal);
	/// <summary>
	/// Maps a message id to the protocol range text that AssertMessage turns into
	/// ProtocolRestrictions.
	/// </summary>
	private readonly IDictionary<string, string> schemaProperty = new System.Collections.Generic.Dictionary<String, String>(StringComparer.Ordinal);

	internal ProtocolRuleSet(XmlReader reader)
	{
		reader.MoveToContent();
		reader.ReadStartElement(StringResolver.Lookup(1061100784));

		reader.ReadStartElement(StringResolver.Lookup(1061100770));
		// Keyed by a joined id list, so identical lists from either section reuse one array
		// instance; the dictionary is dropped once the constructor ends.
		var supportedSchemaSets = new Dictionary<string, string[]>(StringComparer.Ordinal);
		// The do-while parses at least one entry and goes on while the reader sits on another
		// element with the schema-set name.
		do
		{
			this.ParseSchemaSet(reader, supportedSchemaSets);
		} while (StringComparer.Ordinal.Equals(StringResolver.Lookup(1061100755), reader.LocalName));

		reader.ReadEndElement();

		// Supported messages are read only after all schema sets; the sequence of ReadStartElement
		// and ReadEndElement calls fixes the section order the XML must follow.
		reader.ReadStartElement(StringResolver.Lookup(1061100741));
		do
		{
			this.ParseSupportedMessage(reader, supportedSchemaSets);
		} while (StringComparer.Ordinal.Equals(StringResolver.Lookup(1061100854), reader.LocalName));

		reader.ReadEndElement();

		reader.ReadEndElement();
	}

	/// <inheritdoc/>
	string IMessageReader.ReadText(IMessage message, ProtocolVersion version)
	{
		this.AssertMessage(
			message.Info.Id);
		string value = null;
		// Returns the generated group name recorded for ids listed in a supported message's shared
		// block, or null for ids outside any such block.
		if (!this.displayNameByMessage.TryGetValue(message.Info.Id, out value))
		{
			return null;
		}

		if (!this.displayNameByMessage.TryGetValue(message.Info.Id, out value))
		{
			return null;
		}

		return value;
	}

	/// <inheritdoc/>
	bool IMessageReader.TryWriteText(
		string messageTypeName,
		IMessage message,
		ProtocolVersion version)
	{
		var messageRestriction = this.AssertMessage(
			message.Info.Id);
		var messageType = messageTypeName;
		// messageTypeName must be a key of schemaByName, otherwise the indexer throws
		// KeyNotFoundException; the search relies on ParseSupportedMessage having sorted those
		// arrays ordinally.
		if (Array.BinarySearch(
			this.schemaByName[messageType],
			message.Info.Id,
			StringComparer.Ordinal) >= 0)
		{
			// No range entry means no version limit, matching how the other queries treat a null
			// restriction.
			if (messageRestriction is null)
			{
				return true;
			}

			return messageRestriction.Contains(version);
		}

		return false;
	}

	/// <inheritdoc/>
	string IMessageReader.ReadAlternateText(IMessage message, ProtocolVersion version)
	{
		this.AssertMessage(message.Info.Id);

		string[] badges;
		if (!this.propertiesByMessage.TryGetValue(message.Info.Id, out badges))
		{
			return null;
		}

		// Each listed property is read as an int and written on its own line; values 3 and 7 give
		// the text 3\n7\n, trailing newline included.
		var identifications = new int[badges.Length];
		for (var i = 0; i < badges.Length; ++i)
		{
			identifications[i] = (int)message.GetProperty(
				badges[i],
				0,
				typeof(int));
		}

		var arrays = new System.Text.StringBuilder();
		for (var i = 0;i < identifications.Length; ++i)
		{
			_ = arrays.Append(identifications[i]).Append('\n');
		}

		return arrays.ToString();
	}

	/// <inheritdoc/>
	MessageComparison IMessageReader.CompareMessages(IMessage left, IMessage right, ProtocolVersion version)
	{
		var leftKind = left.Info.Id;
		var rightKind = right.Info.Id;
		if (!this.messagesBySchema.TryGetValue(
			leftKind,
			out var schemas))
		{
			return MessageComparison.LeftResponseUnknownMessage;
		}

		var leftRestriction = this.AssertMessage(
			left.Info.Id);
		if (leftRestriction != null
			&& !leftRestriction.Contains(version))
		{
			return MessageComparison.LeftResponseUnknownMessage;
		}

		// A one-element array may hold either a generated group name or a single plain member;
		// ContainsKey tells them apart, and only group names are expanded.
		if (schemas.Length == 1)
		{

			if (this.schemaByName.ContainsKey(schemas[0]))
			{
				schemas = this.schemaByName[schemas[0]];
			}
		}

		// rightKind is searched in the expanded array, which ParseSupportedMessage sorted
		// ordinally.
		if (Array.BinarySearch(
			schemas,
			rightKind,
			StringComparer.Ordinal) < 0)
		{
			return MessageComparison.RightResponseNotMember;
		}

		var rightRestriction = this.AssertMessage(
			right.Info.Id);
		if (rightRestriction != null
			&& !rightRestriction.Contains(version))
		{
			return MessageComparison.RightResponseNotMember;
		}

		// Both details come from propertiesByMessage entries. When neither message has an entry,
		// both are null, and ordinal Equals treats two nulls as equal, giving Equal.
		var leftDetail = ((IMessageReader)this).ReadAlternateText(left, version);
		var rightDetail = ((IMessageReader)this).ReadAlternateText(right, version);
		if (!StringComparer.Ordinal.Equals(leftDetail, rightDetail))
		{
			return MessageComparison.NonEqualDetail;
		}

		return MessageComparison.Equal;
	}

	/// <inheritdoc/>
	IEnumerable<string> IMessageReader.ListValues(
		IMessage message,
		ProtocolVersion version)
	{
		// Iterator body: none of these checks run until the caller enumerates.
		var mesKind = message.Info.Id;
		var x = this.AssertMessage(
			mesKind);
		if (x != null
			&& !x.Contains(version))
		{
			yield break;
		}

		string[] luke;
		if (!this.messagesBySchema.TryGetValue(
			mesKind,
			out luke))
		{
			yield break;
		}

		if (luke.Length == 1)
		{

			if (this.schemaByName.ContainsKey(luke[0]))
			{
				luke = this.schemaByName[luke[0]];
			}
		}

		// Each member is filtered by its own version range, so the result can be shorter than the
		// group.
		foreach (var klk in luke)
		{
			var xr = this.AssertMessage(
				klk);
			if (xr != null
				&& !xr.Contains(version))
			{
				continue;
			}

			yield return klk;
		}
	}

	/// <inheritdoc/>
	IEnumerable<string> IMessageReader.ListNames(
		IMessage message,
		ProtocolVersion version)
	{
		var restriction = this.AssertMessage(message.Info.Id);
		if (restriction != null
			&& !restriction.Contains(version))
		{
			yield break;
		}

		// A message inside a shared group yields only the group name, not its members.
		var schemaName = this.GetSchemaName(message);
		if (schemaName != null)
		{
			yield return schemaName;
			yield break;
		}

		foreach (var x in ((IMessageReader)this).ListValues(
			message,
			version))
		{
			yield return x;
		}
	}

	/// <summary>
	/// Lookup the supported version for a message.
	/// </summary>
	/// <param name="messageId">
	/// The ID for the message.
	/// </param>
	/// <returns>
	/// The supported protocol range or <c>null</c> if the message is not support by
	/// this panel.
	/// </returns>
	private ProtocolRestrictions AssertMessage(string messageId)
	{
		// A new ProtocolRestrictions is built on every call; callers treat a null result as no
		// version limit.
		string protocolRange;
		if (!this.schemaProperty.TryGetValue(messageId, out protocolRange))
		{
			return null;
		}

		return new ProtocolRestrictions(protocolRange);
	}

	/// <summary>
	/// Will return the schema for a message id.
	/// </summary>
	/// <param name="message">
	/// The message.
	/// </param>
	/// <returns>
	/// If the message <paramref name="message"/> is shared among numerous schemas,
	/// this method will return <c>null</c>; otherwise, the name of the schema is
	/// returned.
	/// </returns>
	private string GetSchemaName(IMessage message)
	{
		// The result is non-null only when the id maps to exactly one entry that is also a
		// schemaByName key, which is the generated group name.
		var messageId = message.Info.Id;
		string[] schemas;
		if (this.messagesBySchema.TryGetValue(messageId, out schemas)
			&& schemas.Length == 1
			&& this.schemaByName.ContainsKey(schemas[0]))
		{
			return schemas[0];
		}
		else
		{
			return null;
		}
	}

	private void ParseSchemaSet(
		XmlReader reader,
		IDictionary<string, string[]> sharedSchemas)
	{
		// Extract the XML "mandatory" attributes.
		var identifier = reader.GetAttribute(StringResolver.Lookup(1061030744));
		var value = reader.GetAttribute(StringResolver.Lookup(1061100856));

		// Ids are joined with newlines into a key for sharing arrays, while list keeps them in
		// document order, unsorted.
		var canvasNames = new System.Text.StringBuilder();
		var list = new List<string>();
		if (reader.IsEmptyElement)
		{
			reader.Skip();
		}
		else
		{
			reader.ReadStartElement(StringResolver.Lookup(1061100755));

			while (StringComparer.Ordinal.Equals(StringResolver.Lookup(1061047360), reader.LocalName))
			{
				var messageId = String.Intern(reader.ReadElementString(StringResolver.Lookup(1061047360)));
				_ = canvasNames.Append(messageId);
				_ = canvasNames.Append('\n');
				list.Add(messageId);
			}

			reader.ReadEndElement();
		}

		var str = canvasNames.ToString();
		if (!sharedSchemas.TryGetValue(str, out var schemas))
		{
			schemas = list.ToArray();
			sharedSchemas.Add(str, schemas);
		}

		// Add throws ArgumentException if the same identifier appears in two schema sets; the
		// range attribute is optional and is stored only when present.
		this.propertiesByMessage.Add(identifier, schemas);
		if (value != null)
		{
			this.schemaProperty.Add(identifier, value);
		}
	}

	private void ParseSupportedMessage(
		XmlReader reader,
		IDictionary<string, string[]> sharedSchemas)
	{
		// Start the message element.
		reader.ReadStartElement(StringResolver.Lookup(1061100854));

		var messageId = String.Intern(reader.ReadElementString(StringResolver.Lookup(1061047476)));

		// If this is a shared message create the custom schemas.
		string name = null;
		if (StringComparer.Ordinal.Equals(
			StringResolver.Lookup(1061100856),
			reader.LocalName))
		{
			// The name is formatted from the current count of displayNameByMessage. Each shared
			// block adds at least one entry to it, so each later block sees a larger count.
			name = string.Format(StringResolver.Lookup(1061100842), this.displayNameByMessage.Count);
			reader.ReadStartElement(StringResolver.Lookup(1061100856));
			do
			{
				var ss = String.Intern(reader.ReadElementString(StringResolver.Lookup(1061100824)));
				// Add throws ArgumentException if an id appears in more than one shared block.
				this.displayNameByMessage.Add(ss, name);
			} while (StringComparer.Ordinal.Equals(StringResolver.Lookup(1061100824), reader.LocalName));

			reader.ReadEndElement();
		}

		// List all the schema.
		var temp = new System.Collections.Generic.List<String>();
		// At least one member element must follow, because ReadElementString throws when the
		// current element has another name.
		do
		{
			var x = String.Intern(reader.ReadElementString(StringResolver.Lookup(1061100824)));
			temp.Add(x);
		} while (StringComparer.Ordinal.Equals(StringResolver.Lookup(1061100824), reader.LocalName));

		// End the message element.
		reader.ReadEndElement();

		// The ordinal sort is required for the Array.BinarySearch calls that use
		// StringComparer.Ordinal.
		temp.Sort(StringComparer.Ordinal);
		var values = temp.ToArray();
		var list = String.Join(StringResolver.Lookup(1061100813), values);

		if (sharedSchemas.ContainsKey(list))
		{
			values = sharedSchemas[list];
		}
		else
		{
			sharedSchemas.Add(list, values);
		}

		// With a shared block, the message id points at the generated name and the name holds the
		// member array; otherwise the id points at the array directly.
		if (name != null)
		{
			this.messagesBySchema.Add(
				messageId,
				new[] { name });
			this.schemaByName.Add(
				name,
				values);
		}
		else
		{
			this.messagesBySchema.Add(
				messageId,
				values);
		}
	}

	[Conditional("DEBUG")]
	private void GetValue(
		string messageId,
		string schemaId)
	{
	}
}
