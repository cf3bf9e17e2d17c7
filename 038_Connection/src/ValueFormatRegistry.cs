/*
 * Holds named int-to-text formatters read from XML and hands them out by name. ReadFormatter
 * parses one formatter element into a key-to-text map and stores a lookup under the element's name
 * attribute. CreateFormatter returns that lookup, or a plain ToString formatter for a null name.
 * Values missing from a map are formatted as their decimal text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

internal sealed class ValueFormatRegistry : IFormatterFactory
{
	private readonly IDictionary<string, Func<int, string>> formatters;

	internal ValueFormatRegistry()
	{
		formatters = new Dictionary<string, Func<int, string>>();
	}

	/// <summary>
	/// True until the first ReadFormatter call succeeds.
	/// </summary>
	internal bool IsEmpty()
	{
		return !formatters.Any();
	}

	Func<int, string> IFormatterFactory.CreateFormatter(string name)
	{
		if (name == null)
		{
			return FormatDefault;
		}
		// An unknown name throws instead of falling back to the default formatter.
		if (!formatters.TryGetValue(name, out var value))
		{
			throw new KeyNotFoundException(StringResolver.Lookup(1061106948) + name + StringResolver.Lookup(1061107066));
		}
		return value;
	}

	internal static bool IsElementNamed(IXmlElementSchema schema, XmlReader reader)
	{
		// The reference comparison matches only when the schema's names are the same atomized
		// string instances as those in the reader's name table; an equal but separate string does
		// not match.
		if (reader.NodeType == XmlNodeType.Element && ReferenceEquals(reader.LocalName, schema.GetElementName()))
		{
			return ReferenceEquals(reader.NamespaceURI, schema.GetNamespace());
		}
		return false;
	}

	internal void ReadFormatter(IXmlElementSchema schema, XmlReader reader)
	{
		// Line and position go into every XmlException. A reader without line info reports 0 for
		// both.
		var xmlLineInfo = reader as IXmlLineInfo;
		if (!reader.MoveToAttribute(schema.GetNameAttribute()))
		{
			throw new XmlException(StringResolver.Lookup(1061107041) + schema.GetNameAttribute() + StringResolver.Lookup(1061107025) + reader.Name + StringResolver.Lookup(1061107125), null, xmlLineInfo?.LineNumber ?? 0, xmlLineInfo?.LinePosition ?? 0);
		}
		var formatName = reader.Value;
		if (string.IsNullOrWhiteSpace(formatName))
		{
			throw new XmlException(StringResolver.Lookup(1061107133) + reader.Name + StringResolver.Lookup(1061107115), null, xmlLineInfo?.LineNumber ?? 0, xmlLineInfo?.LinePosition ?? 0);
		}
		// Each name may be defined only once; a second element with the same name throws.
		if (formatters.ContainsKey(formatName))
		{
			throw new XmlException(StringResolver.Lookup(1061107075) + formatName + StringResolver.Lookup(1061107125), null, xmlLineInfo?.LineNumber ?? 0, xmlLineInfo?.LinePosition ?? 0);
		}
		reader.MoveToElement();
		// A self-closing element is rejected, but an element with start and end tags and no items
		// yields an empty map.
		if (reader.IsEmptyElement)
		{
			throw new XmlException(StringResolver.Lookup(1061107169) + reader.Name + StringResolver.Lookup(1061107125), null, xmlLineInfo?.LineNumber ?? 0, xmlLineInfo?.LinePosition ?? 0);
		}
		reader.ReadStartElement();
		var dictionary = new Dictionary<int, string>();
		while (reader.NodeType != XmlNodeType.EndElement)
		{
			// Only element nodes are checked. Text, whitespace and comments between items are
			// passed over by Skip below.
			if (reader.NodeType == XmlNodeType.Element)
			{
				if (!ReferenceEquals(reader.LocalName, schema.GetItemElementName()) || !ReferenceEquals(reader.NamespaceURI, schema.GetNamespace()))
				{
					throw new XmlException(StringResolver.Lookup(1061107136) + reader.Name + StringResolver.Lookup(1061107125), null, xmlLineInfo?.LineNumber ?? 0, xmlLineInfo?.LinePosition ?? 0);
				}
				if (!reader.MoveToAttribute(schema.GetKeyAttribute()))
				{
					throw new XmlException(StringResolver.Lookup(1061107041) + schema.GetKeyAttribute() + StringResolver.Lookup(1061107025) + reader.Name + StringResolver.Lookup(1061107125), null, xmlLineInfo?.LineNumber ?? 0, xmlLineInfo?.LinePosition ?? 0);
				}
				// Keys must parse as int and must be unique within this formatter.
				if (!int.TryParse(reader.Value, out var value))
				{
					throw new XmlException(StringResolver.Lookup(1061107256) + schema.GetKeyAttribute() + StringResolver.Lookup(1061107240) + reader.Value + StringResolver.Lookup(1061107207), null, xmlLineInfo?.LineNumber ?? 0, xmlLineInfo?.LinePosition ?? 0);
				}
				if (dictionary.ContainsKey(value))
				{
					throw new XmlException(StringResolver.Lookup(1061107325) + schema.GetKeyAttribute() + StringResolver.Lookup(1061107240) + reader.Value + StringResolver.Lookup(1061107125), null, xmlLineInfo?.LineNumber ?? 0, xmlLineInfo?.LinePosition ?? 0);
				}
				if (!reader.MoveToAttribute(schema.GetValueAttribute()))
				{
					throw new XmlException(StringResolver.Lookup(1061107041) + schema.GetValueAttribute() + StringResolver.Lookup(1061107025) + reader.Name + StringResolver.Lookup(1061107125), null, xmlLineInfo?.LineNumber ?? 0, xmlLineInfo?.LinePosition ?? 0);
				}
				dictionary.Add(value, reader.Value);
				// Returning to the element before Skip makes the reader move past the whole item,
				// including any content inside it.
				reader.MoveToElement();
			}
			reader.Skip();
		}
		reader.ReadEndElement();
		formatters.Add(formatName, CreateLookup(dictionary));
	}

	private static string FormatDefault(int value)
	{
		return value.ToString();
	}

	private static Func<int, string> CreateLookup(IDictionary<int, string> values)
	{
		// For example, with {1: "On"}, 1 gives "On" and 2 gives "2".
		return value => values.TryGetValue(value, out var text) ? text : value.ToString();
	}
}
