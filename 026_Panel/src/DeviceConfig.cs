/*
 * Reads one device's configuration from an XML node. Child elements give optional index data and a
 * collection of names; attributes set the key, display mode, enabled and visible flags and access
 * level. Defaults are mode All, level 0, disabled, hidden and no index data, and unrecognised
 * elements and attributes are ignored. IsMatch filters by display mode, and ResolveRequest picks a
 * request string, preferring one from the names over the key.
 */
using System.Collections.Generic;
using System.Xml;
using Classic.Panel;

internal sealed partial class DeviceConfig {
	private string key;
	private DisplayMode mode;
	private bool enabled;
	private bool visible;
	private AccessLevel level;
	private DeviceIndexData indexData;
	private readonly DeviceNames deviceNames;
	public DeviceConfig(XmlNode node) {
		SetMode(DisplayMode.All);
		SetLevel((AccessLevel)0);
		SetEnabled(false);
		SetVisible(false);
		SetIndexData((DeviceIndexData)null);
		// Stays null unless a names element exists; ResolveRequest relies on that null to fall
		// back to the key.
		deviceNames = null;
		foreach (XmlNode child in node.ChildNodes) {
			string name = child.Name;
			if (name == StringResolver.ResolveString(-296956930)) {
				SetIndexData(new DeviceIndexData(child));
			} else if (name == StringResolver.ResolveString(-296959442)) {
				// Created on the first matching child, so several such children all add to one
				// collection.
				if (deviceNames == null) {
					deviceNames = new DeviceNames();
				}
				deviceNames.Add(child);
			}
		}
		foreach (XmlAttribute attribute in node.Attributes) {
			string name = attribute.Name;
			if (name == StringResolver.ResolveString(-296959442)) {
				SetKey(attribute.Value);
			} else if (name == StringResolver.ResolveString(-296957227)) {
				string value = attribute.Value;
				if (value == StringResolver.ResolveString(-296957425)) {
					SetMode((DisplayMode)1);
				} else if (value == StringResolver.ResolveString(-296957435)) {
					SetMode((DisplayMode)2);
				} else {
					SetMode(DisplayMode.All);
				}
			} else if (name == StringResolver.ResolveString(-296957400)) {
				// Only this exact value sets the flag; any other value leaves the default false.
				if (attribute.Value == StringResolver.ResolveString(-296957420)) {
					SetEnabled(true);
				}
			} else if (name == StringResolver.ResolveString(-296957382)) {
				if (attribute.Value == StringResolver.ResolveString(-296957420)) {
					SetVisible(true);
				}
			} else if (name == StringResolver.ResolveString(-296947773)) {
				if (attribute.Value == StringResolver.ResolveString(-296957331)) {
					SetLevel((AccessLevel)1);
				} else {
					SetLevel((AccessLevel)0);
				}
			}
		}
	}
	private string GetKey() {
		return key;
	}
	private void SetKey(string value) {
		key = value;
	}

	public DisplayMode Mode() {
		return mode;
	}
	internal void SetMode(DisplayMode value) {
		mode = value;
	}

	public bool Enabled() {
		return enabled;
	}
	internal void SetEnabled(bool value) {
		enabled = value;
	}

	public bool Visible() {
		return visible;
	}
	internal void SetVisible(bool value) {
		visible = value;
	}

	public AccessLevel Level() {
		return level;
	}
	internal void SetLevel(AccessLevel value) {
		level = value;
	}

	public DeviceIndexData IndexData() {
		return indexData;
	}
	internal void SetIndexData(DeviceIndexData value) {
		indexData = value;
	}
	/// <summary>
	/// A device in mode All matches every requested mode; otherwise the modes must be equal.
	/// </summary>
	public bool IsMatch(DisplayMode value) {
		if (Mode() == DisplayMode.All) {
			return true;
		}
		if (Mode() == value) {
			return true;
		}
		return false;
	}
	public string ResolveRequest(Dictionary<string, object> values) {
		if (deviceNames == null) {
			return GetKey();
		}
		// A null result means no name matched the values, so the key is used.
		string request = deviceNames.GetRequest(values);
		if (request != null) {
			return request;
		}
		return GetKey();
	}
}
