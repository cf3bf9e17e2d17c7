/*
 * Reads table definitions from an XML stream, all within the constructor. The root's default
 * namespace picks the schema kind, which decides the variant attribute name and how its text is
 * parsed. The first child becomes the root definition without an iterator, and each following
 * child becomes a definition whose iterator is cached by attribute text, so equal texts share one
 * instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using ZalvaRel;
using ZalvaRel.Extensions;

/// <summary>
/// XML から定義の読み込みを行います。
/// </summary>
internal sealed class ReportConfigReader
{
	private enum SchemaKind
	{
		Standard = 1,
		Collaboration = 2
	}

	private readonly SchemaKind kind;
	private readonly IList<TableDefinition> items = new List<TableDefinition>();
	// 複数の定義で同じ反復子のインスタンスを共有する
	private readonly IDictionary<String, IntegerIterator> iteratorCache = new Dictionary<String, IntegerIterator>();

	/// <summary>
	/// 指定したストリームから定義を XML で読み込みます。
	/// </summary>
	/// <param name="stream">XML を読み出すストリーム。</param>
	internal ReportConfigReader(Stream stream)
	{
		XmlReaderSettings settings = new XmlReaderSettings { IgnoreWhitespace = true, IgnoreComments = true, IgnoreProcessingInstructions = true };
		XmlReader reader = XmlReader.Create(stream, settings);
		reader.MoveToContent();

		// Only a default namespace declaration with exactly this value selects Collaboration; none
		// or any other value means Standard.
		if (reader.GetAttribute("xmlns") == "http://www.nec.co.jp/collaboration")
		{
			this.kind = SchemaKind.Collaboration;
		}
		else
		{
			this.kind = SchemaKind.Standard;
		}

		this.ReadItems(reader);
		reader.Close();
	}

	/// <summary>
	/// 識別子から定義を取得します。
	/// </summary>
	/// <param name="name">識別子。</param>
	/// <returns>識別子に対するインスタンス。</returns>
	[System.Runtime.CompilerServices.IndexerName("bcs")]
	internal TableDefinition this[String name]
	{
		// Single throws InvalidOperationException when no definition or more than one has this
		// name.
		get { return System.Linq.Enumerable.Single(this.items, item => item.TableName() == name); }
	}

	/// <summary>
	/// 読み込んだすべての定義を列挙します。
	/// </summary>
	/// <returns>インスタンス。</returns>
	internal IEnumerable<TableDefinition> GetItems()
	{
		return this.items;
	}

	/// <summary>
	/// ブレークポイントかどうかを返します。
	/// </summary>
	/// <param name="reader">リーダー。</param>
	/// <returns>ブレークポイントの場合は true。</returns>
	internal Boolean IsTrueAttribute(XmlReader reader)
	{
		// Matching is exact and case-sensitive; a missing attribute gives false.
		switch (reader.GetAttribute("alt"))
		{
		case "breakpoint":
			return true;
		default:
			return false;
		}
	}

	/// <summary>
	/// 反復子を構築します。
	/// </summary>
	/// <param name="reader">リーダー。</param>
	/// <returns>反復子。</returns>
	internal IntegerIterator ReadIterator(XmlReader reader)
	{
		String name;
		switch (this.kind)
		{
		case SchemaKind.Standard:
			name = reader.GetAttribute("Variant");
			break;
		case SchemaKind.Collaboration:
			name = reader.GetAttribute("var");
			break;
		default:
			return null;
		}

		if (name == null)
		{
			return null;
		}

		// 最初の参照のときだけ
		IntegerIterator iterator;
		if (this.iteratorCache.TryGetValue(name, out iterator))
		{
			return iterator;
		}

		switch (this.kind)
		{
		case SchemaKind.Standard:
			// Standard text must be an integer or Int32.Parse throws FormatException; "3" gives an
			// iterator from 3 up to Int32.MaxValue. Collaboration passes non-numeric text to the
			// IntegerIterator as it stands.
			iterator = new IntegerIterator(Int32.Parse(name), Int32.MaxValue);
			break;
		case SchemaKind.Collaboration:
			Int32 integer;
			iterator = Int32.TryParse(name, out integer)
				? new IntegerIterator(integer, Int32.MaxValue)
				: new IntegerIterator(name);
			break;
		default:
			return null;
		}

		this.iteratorCache.Add(name, iterator);
		return iterator;
	}

	private void ReadItems(XmlReader reader)
	{
		// Each TableDefinition reads on from the reader positioned inside its element; the loop
		// stops at the first end tag found after a definition returns.
		reader.Read();
		String rootName = reader.GetAttribute("name");
		reader.Read();
		items.Add(new TableDefinition(true, rootName, null, reader, this));
		while (reader.Read())
		{
			if (reader.NodeType == XmlNodeType.EndElement)
			{
				break;
			}

			String name = reader.GetAttribute("name");
			IntegerIterator iterator = ReadIterator(reader);
			reader.Read();
			items.Add(new TableDefinition(false, name, iterator, reader, this));
		}
	}
}
