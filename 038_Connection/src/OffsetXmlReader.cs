/*
 * Presents a string of XML as a fragment reader whose nodes report positions as if nested inside a
 * larger document. Each Depth value is shifted by a fixed amount, and the line and column offsets
 * go into the inner reader's settings. The constructor builds the inner reader and advances it
 * once, so the wrapper starts on the fragment's first node. Every other member forwards to the
 * inner reader unchanged, and disposing the wrapper disposes it too.
 */
using System;
using System.IO;
using System.Xml;

internal sealed class OffsetXmlReader : XmlReader
{
	/// <summary>
	/// Amount added to the inner reader's depth; with 2, a top-level element of the fragment (inner
	/// depth 0) reports Depth 2.
	/// </summary>
	private readonly int _depth;
	private readonly XmlReader _base;

	/// <summary>
	/// Only the comment and processing-instruction flags, the name table and the schemas are taken
	/// from the caller's settings; every other setting comes from the values set here.
	/// </summary>
	internal OffsetXmlReader(XmlReaderSettings settings,
		int depth, int linum, int column, String text)
	{
		_depth = depth;

		// Fragment conformance lets the text hold several top-level nodes or bare text, and
		// CloseInput makes disposal of the inner reader close the StringReader as well.
		_base = XmlReader.Create(new StringReader(text),
			new XmlReaderSettings
			{
				ConformanceLevel = ConformanceLevel.Fragment,

				DtdProcessing = DtdProcessing.Prohibit,

				CloseInput = true,

				IgnoreComments =
					settings.IgnoreComments,

				IgnoreProcessingInstructions =
					settings.IgnoreProcessingInstructions,

				NameTable = settings.NameTable,

				Schemas = settings.Schemas,

				LineNumberOffset = linum,

				LinePositionOffset = column
			});

		// After this call the first node is already current, so a consumer's first Read moves on
		// to the second node; for empty text Read returns false and EOF is true.
		_base.Read();
	}

	public override XmlNodeType NodeType
	{
		get
		{
			return _base.NodeType;
		}
	}

	public override String LocalName
	{
		get
		{
			return _base.LocalName;
		}
	}

	public override String NamespaceURI
	{
		get
		{
			return _base.NamespaceURI;
		}
	}

	public override String Prefix
	{
		get
		{
			return _base.Prefix;
		}
	}

	public override String Value
	{
		get
		{
			return _base.Value;
		}
	}

	public override Int32 Depth
	{
		get
		{
			return _base.Depth + _depth;
		}
	}

	public override String BaseURI
	{
		get
		{
			return _base.BaseURI;
		}
	}

	public override Boolean IsEmptyElement
	{
		get
		{
			return _base.IsEmptyElement;
		}
	}

	public override int AttributeCount
	{
		get
		{
			return _base.AttributeCount;
		}
	}

	public override Boolean EOF
	{
		get
		{
			return _base.EOF;
		}
	}

	public override ReadState ReadState
	{
		get
		{
			return _base.ReadState;
		}
	}

	/// <summary>
	/// When the caller's settings carry a name table, the inner reader uses it, so names it reads
	/// are atomized in the caller's table.
	/// </summary>
	public override XmlNameTable NameTable
	{
		get
		{
			return _base.NameTable;
		}
	}

	public override String GetAttribute(String name)
	{
		return _base.GetAttribute(name);
	}

	public override String GetAttribute(
		String localName, String namespaceURI)
	{
		return _base.GetAttribute(localName, namespaceURI);
	}

	public override String GetAttribute(int i)
	{
		return _base.GetAttribute(i);
	}

	public override String LookupNamespace(String prefix)
	{
		return _base.LookupNamespace(prefix);
	}

	public override Boolean MoveToAttribute(String name)
	{
		return _base.MoveToAttribute(name);
	}

	public override Boolean MoveToAttribute(
		String localName, String namespaceURI)
	{
		return _base.MoveToAttribute(localName, namespaceURI);
	}

	public override Boolean MoveToElement()
	{
		return _base.MoveToElement();
	}

	public override Boolean MoveToFirstAttribute()
	{
		return _base.MoveToFirstAttribute();
	}

	public override Boolean MoveToNextAttribute()
	{
		return _base.MoveToNextAttribute();
	}

	public override Boolean Read()
	{
		return _base.Read();
	}

	public override Boolean ReadAttributeValue()
	{
		return _base.ReadAttributeValue();
	}

	public override void ResolveEntity()
	{
		_base.ResolveEntity();
	}

	protected override void Dispose(bool disposing)
	{
		base.Dispose(disposing);

		if (disposing)
		{
			_base.Dispose();
		}
	}
}
