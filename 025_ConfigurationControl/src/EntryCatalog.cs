/*
 * Loads one XML configuration stream and indexes its ProductInfo elements by the integer prod_id
 * attribute and its Table elements by TableName. Duplicate keys or a missing attribute throw
 * during construction. An unknown product gets a new default ZoneSettings, while an unknown table
 * gets null.
 */
using System.Collections.Generic;
using System.Xml;
using Classic.Config;

internal sealed class EntryCatalog
{
	private readonly Dictionary<int, ZoneSettings> m_Configs;
	private readonly Dictionary<string, AtsSettings> m_TableAttributes;

	public EntryCatalog(LoaderStream xmlFile)
	{
		m_Configs = new Dictionary<int, ZoneSettings>();
		m_TableAttributes = new Dictionary<string, AtsSettings>();

		XmlDocument config = new XmlDocument();
		// A null resolver stops the document from fetching external resources while it loads.
		config.XmlResolver = null;
		config.Load(xmlFile);

		XmlNodeList ProductConfigs = config.GetElementsByTagName("ProductInfo");

		foreach (XmlNode ProductConfig in ProductConfigs)
		{
			int index = int.Parse(ProductConfig.Attributes["prod_id"].Value);
			ZoneSettings data = new ZoneSettings(ProductConfig);
			m_Configs.Add(index, data);
		}

		XmlNodeList TableConfigs = config.GetElementsByTagName("Table");
		foreach (XmlNode TableConfig in TableConfigs)
		{
			string tableName = TableConfig.Attributes["TableName"].Value;
			AtsSettings data = new AtsSettings(TableConfig);
			m_TableAttributes.Add(tableName, data);
		}
	}

	public ZoneSettings FindById(int key)
	{
		if (m_Configs.ContainsKey(key))
		{
			return m_Configs[key];
		}

		return new ZoneSettings();
	}

	public AtsSettings FindByName(string key)
	{
		if (m_TableAttributes.ContainsKey(key))
		{
			return m_TableAttributes[key];
		}

		return null;
	}

}
