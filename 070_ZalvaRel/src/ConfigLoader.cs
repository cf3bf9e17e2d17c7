/*
 * Builds tree device entries from an XML settings document. LoadDevices walks the child elements
 * of the navigator's start node that carry an AiView attribute. It skips those whose class or
 * variant condition fails against the loader context, then applies the caller's display-text
 * filter. The remaining elements fill a TTreeDeviceData from attributes and nested menu and grid
 * elements. Every value lookup goes through SelectFirstEnabled, so conditional alternatives
 * resolve the same way at each level, and entries are yielded lazily, one per enumeration step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.XPath;
using ZalvaRel;
using ZalvaRel.Configuration;

/// <summary>
/// XML を読み込みデバイスツリーを構築するクラスです。
/// </summary>
internal sealed class ConfigLoader
{
	private readonly ILoaderContext ISession;
	private readonly XPathNavigator navigator;
	private readonly System.Xml.XmlNamespaceManager m_namespaceManager;

	/// <summary>
	/// ConfigLoader クラスの新しいインスタンスを初期化します。
	/// </summary>
	/// <param name="context">ZalvaRel.Configuration.ILoaderContext。</param>
	/// <param name="xml">XML ドキュメント。</param>
	internal ConfigLoader(ILoaderContext context, XPathDocument xml)
	{
		// A null context falls back to a DefaultLoaderContext, so IsEnabled can query class and
		// variant state without null checks.
		this.ISession = context ?? new DefaultLoaderContext();
		this.navigator = xml.CreateNavigator();
		this.m_namespaceManager = new System.Xml.XmlNamespaceManager(navigator.NameTable);
		// The aiy and ud prefixes map to one namespace, so either selects the same elements; the
		// queries below use ud.
		this.m_namespaceManager.AddNamespace("aiy", "http://www.nec.co.jp/ud/Settings");
		this.m_namespaceManager.AddNamespace("ud", "http://www.nec.co.jp/ud/Settings");
		this.m_namespaceManager.AddNamespace("aix", "http://www.nec.co.jp/teltelor_manager/Settings");
	}

	/// <summary>
	/// デバイスツリーデータのコレクションを取得します。
	/// </summary>
	/// <param name="translator">翻訳機。</param>
	/// <param name="useUriOverride">表示名で対象を絞り込むフィルター。</param>
	/// <returns>デバイスツリーデータのイテレータ。</returns>
	internal IEnumerable<TTreeDeviceData> LoadDevices(GetTextDelegate translator, Func<String, Boolean> useUriOverride)
	{
		foreach (XPathNavigator node in navigator.Select("*[@AiView]", this.m_namespaceManager))
		{
			if (!IsEnabled(node))
			{
				continue;
			}

			String text = GetString(node, "@value");
			Int32 displayNameIdAlt = GetInt(node, "@alttext");
			Func<String, Boolean> func = useUriOverride;
			String s = text;
			// Without a value attribute the filter sees the id in brackets, e.g. alttext 12 gives
			// "[12]", while the entry itself still gets a null text.
			if (text == null)
			{
				s = String.Format("[{0}]", displayNameIdAlt);
			}

			if (!func(s))
			{
				continue;
			}

			TTreeDeviceData treeDeviceData = new TTreeDeviceData(text, GetString(node, "@description"), GetString(node, "@help"), GetString(node, "@guid"), GetString(node, "@modelType"));
			treeDeviceData.SetItemId(displayNameIdAlt);
			// A missing wordingId passes null to the translator.
			treeDeviceData.SetCaption(translator(GetString(node, "@wordingId")));
			treeDeviceData.SetDescrField(GetString(node, "@name"));
			treeDeviceData.SetEnumTypeName(GetString(node, "@support"));
			treeDeviceData.SetContextMenuList(GetContextMenus(node, "http://www.nec.co.jp/ud/Settings/Menu"));
			treeDeviceData.SetExtraGridData(GetGridData(node, "http://www.nec.co.jp/ud/Settings/Grid"));
			treeDeviceData.SetBulkEditPossible(GetBoolean(node, "@GetRealData"));
			treeDeviceData.SetParentItemId(GetInt(node, "@view"));
			treeDeviceData.SetAddConnectedRecordType(GetString(node, "@esmCommonName"));
			treeDeviceData.SetDeleteConnectedRecordType(GetString(node, "@esmDeviceImage"));

			yield return treeDeviceData;
		}
	}

	private Boolean IsEnabled(XPathNavigator node)
	{
		{
			// A class condition passes when the context defines that class; a leading "!" inverts
			// it, so "!X" passes only when X is not defined.
			String @class = node.SelectSingleNode("@class")?.Value;
			if (@class != null)
			{
				if (!(@class.StartsWith("!") ? !this.ISession.IsClassDefined(@class.Substring(1)) : this.ISession.IsClassDefined(@class)))
				{
					return false;
				}
			}
		}

		{
			String variant = node.SelectSingleNode("@variant")?.Value;
			if (variant != null)
			{
				Boolean not = variant.StartsWith("!");
				if (not)
				{
					variant = variant.Substring(1);
				}

				Int32 value = this.ISession.GetVariant();
				Boolean equ;
				Int32 integer;
				// A plain number is a minimum: "3" passes for context variant 3 or 5 but not 2,
				// and "!3" passes only below 3; other text is tested by membership in an
				// IntegerIterator built from it.
				if (Int32.TryParse(variant, out integer))
				{
					equ = value >= integer;
				}
				else
				{
					equ = new IntegerIterator(variant).Contains(value);
				}

				if (not ? equ : !equ)
				{
					return false;
				}
			}
		}

		// Nodes with neither condition are enabled, including attribute nodes, which have no
		// attributes of their own.
		return true;
	}

	/// <summary>
	/// Returns the first match in document order that passes IsEnabled, or null, so
	/// variant-specific alternatives can be listed with the first applicable one winning.
	/// </summary>
	private XPathNavigator SelectFirstEnabled(XPathNavigator node, String xpath)
	{
		foreach (XPathNavigator child in node.Select(xpath, this.m_namespaceManager))
		{
			if (IsEnabled(child))
			{
				return child;
			}
		}

		return null;
	}

	private String GetString(XPathNavigator node, String xpath)
	{
		return SelectFirstEnabled(node, xpath)?.Value;
	}

	private Int32 GetInt(XPathNavigator node, String xpath)
	{
		// Missing or disabled gives 0; text that is not an integer makes ValueAsInt throw
		// FormatException.
		return SelectFirstEnabled(node, xpath)?.ValueAsInt ?? 0;
	}

	private Boolean GetBoolean(XPathNavigator node, String xpath)
	{
		return SelectFirstEnabled(node, xpath)?.ValueAsBoolean ?? false;
	}

	private object GetEnum(XPathNavigator node, String xpath, Type type)
	{
		String value = SelectFirstEnabled(node, xpath)?.Value;

		// Enum.Parse is case-sensitive and throws ArgumentException for unknown names; a missing
		// or empty value gives Keys.None.
		return !(string.IsNullOrEmpty(value)) ? Enum.Parse(type, value) : Keys.None;
	}

	private ContextMenuDescriptor[] GetContextMenus(XPathNavigator node, String xpath)
	{
		XPathNavigator menu = SelectFirstEnabled(node, xpath);
		if (menu == null)
		{
			// An absent or disabled container gives an empty array, not null.
			return new ContextMenuDescriptor[0];
		}

		var contextMenus = new List<ContextMenuDescriptor>();
		foreach (XPathNavigator child in menu.Select("ud:Menu", this.m_namespaceManager))
		{
			// Each Menu child is checked on its own, so a disabled entry is left out without
			// ending the list.
			if (IsEnabled(child))
			{
				contextMenus.Add(new ContextMenuDescriptor(GetString(child, "@wordingId"), (Keys)GetEnum(child, "@keys", typeof(Keys)), GetString(child, "@msgWordingId"), GetString(child, "@hlpWordingId"), GetBoolean(child, "@relay")));
			}
		}

		return contextMenus.ToArray();
	}

	private object GetTypedValue(XPathNavigator node)
	{
		if (node == null)
		{
			return null;
		}

		// valueType "int" converts with ValueAsInt, no valueType returns TypedValue, and any other
		// value throws NotSupportedException; a null node, such as a missing dbSessionKey, gives
		// null.
		String valueType = node.SelectSingleNode("@valueType", this.m_namespaceManager)?.Value;
		switch (valueType)
		{
		case "int":
			return node.ValueAsInt;
		case null:
			return node.TypedValue;
		default:
			throw new NotSupportedException(String.Format("Not supported valueType {0}", valueType));
		}
	}

	private IEnumerable<AdditionalGridData> GetGridData(XPathNavigator node, String xpath)
	{
		List<AdditionalGridData> additionalGridDataCollection = new List<AdditionalGridData>();
		XPathNavigator element = SelectFirstEnabled(node, xpath);
		if (element == null)
		{
			return Enumerable.Empty<AdditionalGridData>();
		}

		foreach (XPathNavigator child in element.Select("ud:Grid", this.m_namespaceManager))
		{
			if (IsEnabled(child))
			{
				List<AdditionalDeviceData> additionalDeviceDataCollection = new List<AdditionalDeviceData>();
				// Only the first SessionInfo is used; if it is missing or disabled the grid is
				// still added, with an empty device list.
				XPathNavigator childElement = child.SelectSingleNode("ud:SessionInfo", this.m_namespaceManager);
				if (childElement != null)
				{
					if (IsEnabled(childElement))
					{
						foreach (XPathNavigator grandchild in childElement.Select("ud:SessionData", this.m_namespaceManager))
						{
							if (IsEnabled(grandchild))
							{
								additionalDeviceDataCollection.Add(new AdditionalDeviceData(GetTypedValue(grandchild.SelectSingleNode("@dbSessionKey")), GetString(grandchild, "@esmDeviceType"), GetString(grandchild, "@description"), GetString(grandchild, "@visibility"), GetString(grandchild, "@defVisibility")));
							}
						}
					}
				}

				AdditionalGridData additionalGridData = new AdditionalGridData(GetString(child, "@styleSheet"), additionalDeviceDataCollection.AsReadOnly());
				additionalGridDataCollection.Add(additionalGridData);
			}
		}

		return additionalGridDataCollection.AsReadOnly();
	}
}
