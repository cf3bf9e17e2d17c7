using Classic.Config;
using System;
using System.Collections;
using System.Globalization;
using System.Xml;
using ZalvaRel.Configuration;

namespace Classic.CommandControl
{
  /// <summary>
  /// Basic xml parse
  /// </summary>
  public class XmlBasicPropertyParser
  {
    #region private variabales

    private XmlDocument xmlDocument;
    private XmlElement xmlElement;
    private string xmlStrimPath;
    /// <summary>
    /// Xml Name space manager
    /// </summary>
    private XmlNamespaceManager xmlNameSpaceManager;
    /// <summary>
    /// Name space prefix
    /// </summary>
    private string nameSpacePrefix;
    /// <summary>
    /// Collection keeping device data
    /// </summary>
    private ArrayList deviceDataCollection;
    #endregion

    #region constructor
    /// <summary>
    /// Initialize the body of the class, loads config and devices collection
    /// </summary>
    /// <param name="filePath">config path that will be parsed</param>
    /// <param name="nameSpacePrefix">xml name space prefix</param>
    /// <param name="nameSpace">xml name space</param>
    public XmlBasicPropertyParser(string filePath, string nameSpacePrefix, string nameSpace)
    {
      LoaderStream stream = new LoaderStream(filePath);
      this.xmlStrimPath = filePath;
      this.xmlDocument = new XmlDocument();
      this.xmlDocument.Load(stream);
      this.xmlElement = this.xmlDocument.DocumentElement;
      this.xmlNameSpaceManager = new XmlNamespaceManager(this.xmlDocument.NameTable);
      this.nameSpacePrefix = nameSpacePrefix;
      // The prefix is registered here so the device XPath in LoadDeviceData can resolve it; the
      // same prefix must be used there.
      this.xmlNameSpaceManager.AddNamespace(nameSpacePrefix, nameSpace);
      this.deviceDataCollection = new ArrayList();
      LoadDeviceData();
    }
    #endregion

    /// <summary>
    /// method that loads the devices data and put it in class fields
    /// </summary>
    private void LoadDeviceData()
    {
      TDeviceData deviceData;

      // Only Device elements directly under a root Communication element in the given namespace
      // are read; other layouts yield an empty collection.
      foreach (XmlNode node in this.xmlElement.SelectNodes("/" +this.nameSpacePrefix + ":Communication/" + this.nameSpacePrefix + ":Device", this.xmlNameSpaceManager))
      {
        XmlAttributeCollection attributeCollection = node.Attributes;
        deviceData = new TDeviceData();
        // Stays -1 when the Limit attribute is absent, the same value GetDeviceData returns for an
        // unknown device.
        deviceData.MaxRecordsLimit = -1;
        // Attribute names are matched case-sensitively; unknown attributes are ignored and a
        // repeated one keeps the last value.
        foreach (XmlNode innerNode in attributeCollection)
        {
          if (innerNode.Name == "Name")
          {
            deviceData.DeviceName = innerNode.Value;
          }
          else if (innerNode.Name == "Limit")
          {
            // Invariant culture keeps parsing independent of the machine locale; a non-numeric
            // Limit throws and aborts construction.
            deviceData.MaxRecordsLimit = Convert.ToInt32(innerNode.Value, CultureInfo.InvariantCulture);
          }
          else if (innerNode.Name == "TableName")
          {
            deviceData.TableName = innerNode.Value;
          }
          else if (innerNode.Name == "KeyField")
          {
            deviceData.KeyFieldName = innerNode.Value;
          }
        }
        this.deviceDataCollection.Add(deviceData);
      }
    }

    /// <summary>
    /// Provides device information
    /// </summary>
    /// <param name="deviceName">name of the device which information we want</param>
    /// <param name="tableName">device table name</param>
    /// <param name="recordsLimit">max records saved in device table</param>
    public void GetDeviceData(string deviceName, out string tableName, out int recordsLimit)
    {
      for (int i = 0; i < this.deviceDataCollection.Count; i++)
      {
        TDeviceData dd = (TDeviceData)this.deviceDataCollection[i];
        // Matching ignores case and the first match wins, so duplicate names after the first are
        // never returned. A device entry without a Name attribute makes this call throw.
        if (dd.DeviceName.Equals(deviceName, StringComparison.InvariantCultureIgnoreCase))
        {
          recordsLimit = dd.MaxRecordsLimit;
          tableName = dd.TableName;
          return;
        }
      }
      // Not found is signalled by -1 and an empty table name rather than an exception.
      recordsLimit = -1;
      tableName = string.Empty;
      return;
    }
  }
}
