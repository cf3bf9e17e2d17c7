// The reader half of ConfigDocument (its Parser) with the element names it and WrappedXmlReader read
// by (IXmlElementSchema) and the reader of a nested document (ChildReader): written from their
// callers. No synchronisation definition is in the tree (PanelModelData names Synchronization.xml
// and Users.xml, family data files), so the names are the plainest ones the parts suggest:
//
//   <Synchronization UDIVersion="1.00" version="title">
//     <formats><format name="f"><item key="1" value="text"/></format></formats>
//     <include file="More.xml"/>                           (its root's children are read in its place)
//     <query name="q"><sql>SELECT ...</sql><parameter name="@index" type="Int" size="0" value="index"/></query>
//     <message name="MessageId" when="condition"><property name="Id" type="Int" value="index" format="f"/></message>
//     <messages name="set" store="q"><use message="MessageId"/></messages>
//     <group index="1" title="TreeMessageId" label="Zones" note="MaskMessageId" source="None" target="set" left="q" right="set">
//       <range start="1" count="ZoneCount" when="condition"/>
//     </group>
//   </Synchronization>
//
// Types are DbParameterKind's names; a value, count, start or condition is a SyncContext expression.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using ZENBEZA.Config;

/// <summary>
/// The names a synchronisation definition is read by, atomized in the reader's name table so
/// they compare by reference.
/// </summary>
internal sealed class IXmlElementSchema
{
	private readonly string ns;
	private readonly string formats;
	private readonly string format;
	private readonly string item;
	private readonly string name;
	private readonly string key;
	private readonly string value;
	private readonly string include;
	private readonly string file;

	internal IXmlElementSchema(XmlNameTable nameTable)
	{
		ns = nameTable.Add(string.Empty);
		formats = nameTable.Add("formats");
		format = nameTable.Add("format");
		item = nameTable.Add("item");
		name = nameTable.Add("name");
		key = nameTable.Add("key");
		value = nameTable.Add("value");
		include = nameTable.Add("include");
		file = nameTable.Add("file");
	}

	internal string GetNamespace() { return ns; }
	internal string GetFormatsElementName() { return formats; }
	internal string GetElementName() { return format; }
	internal string GetItemElementName() { return item; }
	internal string GetNameAttribute() { return name; }
	internal string GetKeyAttribute() { return key; }
	internal string GetValueAttribute() { return value; }
	internal string GetIncludeElementName() { return include; }
	internal string GetFileAttribute() { return file; }
}

/// <summary>
/// A nested document (an include element's file, a family data file): its root's children are
/// read in the include's place, at the include's depth.
/// </summary>
internal sealed class ChildReader : XmlReader
{
	private readonly XmlReader inner;
	private readonly int depth;
	private bool finished;

	/// <summary>
	/// Opens the file the include names and moves the including reader past the include (the
	/// formats stay the including document's).
	/// </summary>
	internal ChildReader(XmlReader reader, IXmlElementSchema schema, IFormatterFactory formats)
	{
		depth = reader.Depth;
		string name = reader.GetAttribute(schema.GetFileAttribute());
		reader.Skip();
		inner = Create(new LoaderStream(name), new XmlReaderSettings { IgnoreWhitespace = true, IgnoreComments = true, IgnoreProcessingInstructions = true, NameTable = reader.NameTable });
		inner.MoveToContent();
		finished = inner.IsEmptyElement || !inner.Read() || inner.NodeType == XmlNodeType.EndElement;
	}

	/// <summary>
	/// True when the reader is on an include element.
	/// </summary>
	internal static bool IsInclude(IXmlElementSchema schema, XmlReader reader)
	{
		return reader.NodeType == XmlNodeType.Element
			&& ReferenceEquals(reader.LocalName, schema.GetIncludeElementName())
			&& ReferenceEquals(reader.NamespaceURI, schema.GetNamespace());
	}

	public override bool Read()
	{
		if (finished || !inner.Read() || (inner.NodeType == XmlNodeType.EndElement && inner.Depth == 0))
		{
			finished = true;
		}
		return !finished;
	}

	public override XmlNodeType NodeType => finished ? XmlNodeType.None : inner.NodeType;
	public override string LocalName => inner.LocalName;
	public override string NamespaceURI => inner.NamespaceURI;
	public override string Prefix => inner.Prefix;
	public override string Value => inner.Value;
	public override int Depth => depth + inner.Depth - 1;
	public override string BaseURI => inner.BaseURI;
	public override bool IsEmptyElement => inner.IsEmptyElement;
	public override int AttributeCount => inner.AttributeCount;
	public override bool EOF => finished;
	public override ReadState ReadState => finished ? ReadState.EndOfFile : inner.ReadState;
	public override XmlNameTable NameTable => inner.NameTable;
	public override string GetAttribute(string name) => inner.GetAttribute(name);
	public override string GetAttribute(string name, string namespaceURI) => inner.GetAttribute(name, namespaceURI);
	public override string GetAttribute(int i) => inner.GetAttribute(i);
	public override string LookupNamespace(string prefix) => inner.LookupNamespace(prefix);
	public override bool MoveToAttribute(string name) => inner.MoveToAttribute(name);
	public override bool MoveToAttribute(string name, string ns) => inner.MoveToAttribute(name, ns);
	public override bool MoveToElement() => inner.MoveToElement();
	public override bool MoveToFirstAttribute() => inner.MoveToFirstAttribute();
	public override bool MoveToNextAttribute() => inner.MoveToNextAttribute();
	public override bool ReadAttributeValue() => inner.ReadAttributeValue();
	public override void ResolveEntity() => inner.ResolveEntity();

	protected override void Dispose(bool disposing)
	{
		base.Dispose(disposing);
		if (disposing)
		{
			inner.Dispose();
		}
	}
}

internal sealed partial class ConfigDocument
{
	private sealed partial class Parser
	{
		private readonly List<ChannelRecord> records = new List<ChannelRecord>();
		private readonly Dictionary<string, ItemBatch> queries = new Dictionary<string, ItemBatch>();
		private readonly List<ConfigGroup> groups = new List<ConfigGroup>();

		/// <summary>
		/// Reads the definition the reader stands on (its root element).
		/// </summary>
		internal ConfigDocument Parse(WrappedXmlReader reader)
		{
			string title = reader.GetAttribute("version");
			if (reader.IsEmptyElement)
			{
				reader.Skip();
				return new ConfigDocument(records, groups, title);
			}
			reader.ReadStartElement();
			while (reader.NodeType == XmlNodeType.Element)
			{
				switch (reader.LocalName)
				{
					case "query":
						ReadQuery(reader);
						break;
					case "message":
						ReadMessage(reader, reader.GetFormats());
						break;
					case "messages":
						ReadMessages(reader);
						break;
					case "group":
						ReadGroup(reader);
						break;
					default:
						reader.Skip();
						break;
				}
			}
			reader.ReadEndElement();
			return new ConfigDocument(records, groups, title);
		}

		private void ReadQuery(XmlReader reader)
		{
			string name = Required(reader, "name");
			string condition = reader.GetAttribute("when");
			var queries = new List<string>();
			var parameters = new List<BatchItem>();
			foreach (XmlReader child in Children(reader))
			{
				if (child.LocalName == "sql")
				{
					queries.Add(child.ReadElementContentAsString());
				}
				else if (child.LocalName == "parameter")
				{
					string parameter = Required(child, "name");
					parameters.Add(new BatchItem(parameter, new BatchValue(ReadKind(child), ReadSize(child), child.GetAttribute("value") ?? parameter.TrimStart('@'), null)));
					child.Skip();
				}
				else
				{
					child.Skip();
				}
			}
			var batch = new ItemBatch(queries, parameters, condition == null ? BatchOptions.GetDefault() : new BatchOptions(condition));
			auxoutputs[name] = batch.GetHeader();
			this.queries[name] = batch;
			records.Add(new ChannelRecord(name, batch));
			hasAuxOutputs = true;
		}

		private void ReadMessage(XmlReader reader, IFormatterFactory formats)
		{
			string name = Required(reader, "name");
			string condition = reader.GetAttribute("when");
			var items = new List<BatchItem>();
			foreach (XmlReader child in Children(reader))
			{
				if (child.LocalName == "property")
				{
					string format = child.GetAttribute("format");
					items.Add(new BatchItem(Required(child, "name"), new BatchValue(ReadKind(child), ReadSize(child), child.GetAttribute("value"), format == null ? null : formats.CreateFormatter(format))));
				}
				child.Skip();
			}
			zones[name] = new NamedGroup(name, condition == null ? BatchOptions.GetDefault() : new BatchOptions(condition), items);
		}

		private void ReadMessages(XmlReader reader)
		{
			string name = Required(reader, "name");
			string store = reader.GetAttribute("store");
			var messages = new List<NamedGroup>();
			foreach (XmlReader child in Children(reader))
			{
				if (child.LocalName == "use")
				{
					messages.Add(Lookup(zones, Required(child, "message"), child));
				}
				child.Skip();
			}
			maps[name] = new XmlAttributeDef(name, messages, store == null ? null : Lookup(queries, store, reader));
			hasMaps = true;
		}

		private void ReadGroup(XmlReader reader)
		{
			int index = int.Parse(Required(reader, "index"), CultureInfo.InvariantCulture);
			string title = Required(reader, "title");
			string label = reader.GetAttribute("label") ?? string.Empty;
			string note = reader.GetAttribute("note");
			string source = reader.GetAttribute("source");
			XmlAttributeDef target = Optional(maps, reader.GetAttribute("target"), reader);
			ItemBatch left = Optional(queries, reader.GetAttribute("left"), reader);
			XmlAttributeDef right = Optional(maps, reader.GetAttribute("right"), reader);
			var ranges = new List<ConnectionTarget>();
			foreach (XmlReader child in Children(reader))
			{
				if (child.LocalName == "range")
				{
					string condition = child.GetAttribute("when");
					ranges.Add(new ConnectionTarget(condition == null ? BatchOptions.GetDefault() : new BatchOptions(condition), Required(child, "start"), Required(child, "count")));
				}
				child.Skip();
			}
			groups.Add(new ConfigGroup(index, title, label, note, source == null ? DeviceSource.None : (DeviceSource)Enum.Parse(typeof(DeviceSource), source), ranges, target, left, right));
		}

		/// <summary>
		/// Steps into the element and yields the reader on each child element, then steps out; the
		/// caller moves past each child (Skip or a Read*Element call).
		/// </summary>
		private static IEnumerable<XmlReader> Children(XmlReader reader)
		{
			if (reader.IsEmptyElement)
			{
				reader.Skip();
				yield break;
			}
			reader.ReadStartElement();
			while (reader.NodeType != XmlNodeType.EndElement)
			{
				if (reader.NodeType == XmlNodeType.Element)
				{
					yield return reader;
				}
				else
				{
					reader.Skip();
				}
			}
			reader.ReadEndElement();
		}

		private static DbParameterKind ReadKind(XmlReader reader)
		{
			string kind = reader.GetAttribute("type");
			return kind == null ? DbParameterKind.Int : (DbParameterKind)Enum.Parse(typeof(DbParameterKind), kind);
		}

		private static int ReadSize(XmlReader reader)
		{
			string size = reader.GetAttribute("size");
			return size == null ? 0 : int.Parse(size, CultureInfo.InvariantCulture);
		}

		private static string Required(XmlReader reader, string attribute)
		{
			string value = reader.GetAttribute(attribute);
			if (value == null)
			{
				throw Error(reader, "missing attribute '" + attribute + "' of " + reader.Name);
			}
			return value;
		}

		private static T Optional<T>(IDictionary<string, T> named, string name, XmlReader reader) where T : class
		{
			return name == null ? null : Lookup(named, name, reader);
		}

		private static T Lookup<T>(IDictionary<string, T> named, string name, XmlReader reader)
		{
			T value;
			if (!named.TryGetValue(name, out value))
			{
				throw Error(reader, "'" + name + "' is not defined before " + reader.Name);
			}
			return value;
		}

		private static XmlException Error(XmlReader reader, string message)
		{
			var position = reader as IXmlLineInfo;
			return new XmlException(message, null, position?.LineNumber ?? 0, position?.LinePosition ?? 0);
		}
	}
}
