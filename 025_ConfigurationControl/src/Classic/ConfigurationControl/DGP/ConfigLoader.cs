using System;
using System.Collections.Generic;
using System.Xml;

namespace Classic.ConfigurationControl.DGP;

/// <summary>
/// ConfigLoader.
/// Sensor data loaded from an XML stream.
/// </summary>
internal class ConfigLoader
{
    /// <summary>
    /// Key is type.
    /// </summary>
    private readonly Dictionary<string, ReadOnlyRuleSet> mSensorInfoDictionary
        = null;

    /// <summary>
    /// Key is type.
    /// </summary>
    private readonly Dictionary<string, IndexPair> mSensorSubDictionary
        = null;

    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="ConfigLoader"/> class.
    /// Constructor / Load the sensor XML.
    /// </summary>
    /// <param name="stream">Stream.</param>
    public ConfigLoader(global::Classic.Config.LoaderStream stream)
    {
        // Both maps are keyed by the type attribute of each SensorListT element.
        this.mSensorInfoDictionary = new Dictionary<string, ReadOnlyRuleSet>();
        this.mSensorSubDictionary = new Dictionary<string, IndexPair>();

        var xd = new XmlDocument();
        // No resolver is set, so external entities and DTDs named in the stream are not fetched.
        xd.XmlResolver = null;
        xd.Load(stream);

        foreach (XmlNode sensorList in xd.GetElementsByTagName("SensorListT"))
        {
            // Every SensorListT must carry a type attribute, or this throws.
            string type = sensorList.Attributes["type"].Value;

            // Several lists with the same type merge into one rule set instead of failing on a
            // duplicate key.
            if (!this.mSensorInfoDictionary.ContainsKey(type))
            {
                this.mSensorInfoDictionary.Add(type, new ReadOnlyRuleSet());
            }

            foreach (XmlNode node in sensorList.ChildNodes)
            {
                // Child nodes of any other name, including text and comments, are ignored.
                switch (node.Name)
                {
                    case "SensorInfoT":
                        this.InitSensorInfoData(type, node);
                        break;

                    case "SensorTypeSubInfoT":
                        this.InitSensorSubData(type, node);
                        break;

                    default:
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Gets the zone group.
    /// </summary>
    /// <param name="id">Panel id.</param>
    /// <returns>Zone group, or null.</returns>
    public ReadOnlyRuleSet GetZoneGroup(string id)
    {
        // Lookups use the same normalised form as the stored types, so "(int)007-02" matches
        // "7-2".
        var tempID = ProcessPanelId(id);

        if (this.mSensorInfoDictionary.ContainsKey(tempID))
        {
            return this.mSensorInfoDictionary[tempID];
        }

        return null;
    }

    /// <summary>
    /// Gets the range.
    /// </summary>
    /// <param name="id">Panel id.</param>
    /// <returns>Range, or null.</returns>
    public IndexPair GetRange(string id)
    {
        var tempID = ProcessPanelId(id);

        if (this.mSensorSubDictionary.ContainsKey(tempID))
        {
            return this.mSensorSubDictionary[tempID];
        }

        return null;
    }

    /// <summary>
    /// Gets process panel id.
    /// Process panel id.
    /// </summary>
    /// <param name="id">Panel id.</param>
    /// <returns>Processed panel id.</returns>
    private string ProcessPanelId(string id)
    {
        int i;

        // The "(int)" marker is stripped and each dash-separated part is reparsed, so leading
        // zeros drop out.
        string[] idArray = id.Replace("(int)", string.Empty).Split(
            new[] { '-' });

        var tempID = string.Empty;

        try
        {
            for (i = 0; i < idArray.Length; i++)
            {
                if (i == 0)
                {
                    tempID = int.Parse(idArray[i]).ToString();
                }
                else
                {
                    tempID = tempID + "-" + int.Parse(idArray[i]).ToString();
                }
            }

            return tempID;
        }
        catch (Exception)
        {
            return id;
        }
    }

    /// <summary>
    /// Initializes sensor info data.
    /// Pass XmlNode to save type and data.
    /// </summary>
    /// <param name="mainType">Sensor type.</param>
    /// <param name="node">XmlNode of the sensor XML.</param>
    private void InitSensorInfoData(string mainType, XmlNode node)
    {
        this.mSensorInfoDictionary[mainType].AddSensorInfo(
            node);
    }

    /// <summary>
    /// Initializes sensor sub data.
    /// Pass XmlNode to save type and data.
    /// </summary>
    /// <param name="mainType">Sensor type.</param>
    /// <param name="node">XmlNode of the sensor XML.</param>
    private void InitSensorSubData(string mainType, XmlNode node)
    {
        // Both attributes must be present and integer, or loading the whole stream fails.
        int typeSub = int.Parse(node.Attributes["typesub"].Value);
        int useChannels = int.Parse(node.Attributes["usechannels"].Value);

        // A later sub-info entry for the same type replaces the earlier one; only the last one is
        // kept.
        if (this.mSensorSubDictionary.ContainsKey(mainType))
        {
            this.mSensorSubDictionary[mainType] = new IndexPair(
                typeSub, useChannels);
        }
        else
        {
            this.mSensorSubDictionary.Add(
                mainType, new IndexPair(typeSub, useChannels));
        }
    }
}
