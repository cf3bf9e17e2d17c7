/*
 * Builds SQL parameters for one device record described in XML. The node's attributes give channel
 * and offset, an index child names the index parameter, and each entry child maps a value key to a
 * parameter name. WriteSegments adds the index and every value found in the parallel key and value
 * arrays.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using Classic.Panel;

internal sealed class SqlDeviceRecord : SQLBase {
	protected readonly DeviceIndexData device;
	protected readonly List<ConfigEntry> segments;
	private int channel;
	private int offset;
	public SqlDeviceRecord(XmlNode node) {
		// int.Parse throws FormatException for a non-numeric value; a missing attribute makes the
		// indexer return null.
		SetChannel(int.Parse(node.Attributes[StringResolver.ResolveString(-296965962)].Value));
		SetOffset(int.Parse(node.Attributes[StringResolver.ResolveString(-296966006)].Value));
		segments = new List<ConfigEntry>();
		foreach (XmlNode childNode in node.ChildNodes) {
			string name = childNode.Name;
			if (name == StringResolver.ResolveString(-296956930)) {
				device = new DeviceIndexData(childNode);
			} else if (name == StringResolver.ResolveString(-296959482)) {
				segments.Add(new ConfigEntry(childNode));
			} else {
				// Any child that is neither an index nor an entry element stops construction with
				// an exception naming it.
				throw new Exception(string.Format(StringResolver.ResolveString(-296966016), childNode.Name));
			}
		}
	}
	public int Channel() {
		return channel;
	}
	internal void SetChannel(int value) {
		channel = value;
	}
	public int Offset() {
		return offset;
	}
	internal void SetOffset(int value) {
		offset = value;
	}
	public void WriteSegments(IDbCommand command, int index, object[] keys, object[] values) {
		AddParameter(command, device.SQLName, (object)index);
		foreach (ConfigEntry entry in segments) {
			// Key is the primary value followed by the index; a primary value P with index 2 gives
			// P2.
			string key = entry.GetPrimaryValue() + index.ToString();
			string parameterName = entry.GetSecondaryValue();
			object value = FindValue(key, keys, values);
			// A key with no match or a null value adds no parameter for that entry.
			if (value != null) {
				AddParameter(command, parameterName, value);
			}
		}
	}
	/// <summary>
	/// Linear search returning the value at the first matching key; values must be at least as long
	/// as keys.
	/// </summary>
	private object FindValue(string key, object[] keys, object[] values) {
		for (int i = 0; i < keys.Length; i++) {
			if (keys[i].ToString().Equals(key)) {
				return values[i];
			}
		}
		return null;
	}
}
