/*
 * Describes one field read from an XML node's attributes: name, title, value type and size.
 */
using System;
using System.Xml;

internal sealed class FieldDescriptor {
	public string Name;
	public string Title;
	public int Size;
	public Type ValueType;
	public FieldDescriptor(GroupDefinition group, XmlNode node) {
		Load(node);
	}
	/// <summary>
	/// A missing attribute yields an empty string, not null.
	/// </summary>
	private string GetAttribute(XmlNode node, string name) {
		string value = string.Empty;
		if (node.Attributes[name] != null) {
			value = node.Attributes[name].Value;
		}
		return value;
	}
	private void Load(XmlNode node) {
		Name = GetAttribute(node, StringResolver.ResolveString(-296959442));
		Title = GetAttribute(node, StringResolver.ResolveString(-296959462));
		string typeName = GetAttribute(node, StringResolver.ResolveString(-296959420));
		ValueType = ParseType(typeName);
		// A missing size attribute gives an empty string, and Convert.ToInt32 throws
		// FormatException for it.
		Size = Convert.ToInt32(GetAttribute(node, StringResolver.ResolveString(-296959408)));
	}
	/// <summary>
	/// Unrecognised or empty type names default to int, as the first case does.
	/// </summary>
	private Type ParseType(string typeName) {
		if (typeName == StringResolver.ResolveString(-296947629)) {
			return typeof(int);
		}
		if (typeName == StringResolver.ResolveString(-296946799)) {
			return typeof(bool);
		}
		if (typeName == StringResolver.ResolveString(-296956511)) {
			return typeof(byte[]);
		}
		return typeof(int);
	}
}
