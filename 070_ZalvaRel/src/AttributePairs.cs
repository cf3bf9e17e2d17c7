/*
 * Reads and writes a name and value held as XML attributes, with a short form: a pair named
 * "alttext" whose value is 1 to 19 is written as a single vartype attribute, and reading restores
 * it.
 */
using System;
using System.Xml;

/// <summary>
/// 名前と値の属性の組を読み書きします。
/// </summary>
internal static class AttributePairs
{
	internal static void ReadAttributePair(XmlReader reader, Action<string, string> action)
	{
		String name = reader.GetAttribute("name");
		String value = reader.GetAttribute("value");
		// With neither attribute present the element is read as the short form; if vartype is also
		// absent the action gets "alttext" and null.
		if (name == null && value == null)
		{
			name = "alttext";
			value = reader.GetAttribute("vartype");
		}
		action(name, value);
	}

	internal static void WriteAttributePair(XmlWriter writer, String name, Int32 value)
	{
		String stringValue = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
		if (StringComparer.Ordinal.Equals(name, "alttext") && value >= 1 && value <= 19)
		{
			writer.WriteAttributeString("vartype", stringValue);

		}
		else
		{
			writer.WriteAttributeString("name", name);
			writer.WriteAttributeString("value", stringValue);
		}
	}
}
