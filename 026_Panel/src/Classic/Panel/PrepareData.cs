/*
 * Converts between panel messages and a row table (List<object[]>) for one device type, driven by
 * an XML node that describes it. The constructor reads the node: its Type attribute selects the
 * parsing mode, a deviceselect child adds an index column, property children become
 * DevicePropertyData, and appendix children become fixed values set on messages.
 * CreateDataFromMessage reads messages into a table whose first row holds SQL column names.
 * CreateMessageDataFromSQL writes database values back into a message, and FindData selects rows
 * of such a table by an index column. The DIAG mode stores several entries per cell or row, and
 * the other two methods expect that shape.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Ace;
using UdPluginApi.Utilities;

namespace Classic.Panel
{
    public class PrepareData
    {
        private readonly List<DevicePropertyData> propertyData;
        /// <summary>
        /// Stays null without a deviceselect child; then rows have no trailing index column.
        /// </summary>
        private readonly DeviceIndexData indexProperty;
        /// <summary>
        /// Each entry is {property id, type, default}. The default stays null when the appendix has
        /// no DefaultValue attribute.
        /// </summary>
        private readonly List<object[]> attributes;
        /// <summary>
        /// A mode other than CLASSIC, DIAG or GENERIC matches no case in CreateDataFromMessage, so
        /// the value row stays all DBNull.
        /// </summary>
        private readonly string parsingType = "CLASSIC"; // Default parsing type
        public PrepareData(XmlNode node)
        {
            indexProperty = null;
            propertyData = new List<DevicePropertyData>();
            attributes = new List<object[]>();
            foreach (XmlAttribute attribute in node.Attributes)
            {
                if (attribute.Name == "Type")
                    parsingType = attribute.Value;
            }
            foreach (XmlNode child in node.ChildNodes)
            {
                // Comment nodes are skipped, and child names not listed below are ignored.
                if (child.NodeType == XmlNodeType.Comment)
                    continue;
                switch (child.Name)
                {
                    case "deviceselect":
                        indexProperty = new DeviceIndexData(child);
                        break;
                    case "xpbaseterminalselect":
                    case "xpbaseterminalproperty":
                    case "valuetostatustatement":
                    case "propertytostatus":
                        DevicePropertyData data = new DevicePropertyData(child);
                        propertyData.Add(data);
                        break;
                    case "appendix":
                        object[] attr = new object[3];
                        // MA_PROPSetId and Type are required: a missing attribute makes .Value
                        // throw NullReferenceException.
                        attr[0] = child.Attributes["MA_PROPSetId"].Value;
                        attr[1] = child.Attributes["Type"].Value;
                        if ((child != null && child.Attributes["DefaultValue"] != null))
                        {
                            if (child.Attributes["Type"].Value == "xpbaseterminalproperty")
                            {
                                // bool.Parse accepts "true" or "false" in any case; any other text
                                // throws FormatException.
                                attr[2] = bool.Parse(child.Attributes["DefaultValue"].Value);
                            }
                            else
                            {
                                attr[2] = child.Attributes["DefaultValue"].Value;
                            }
                        }
                        attributes.Add(attr);
                        break;
                }
            }
        }
        /// <summary>
        /// The result's entry 0 holds SQL names and entry 1 is the value row; CLASSIC indexed
        /// messages add more rows. With exactly one message every property reads it. Otherwise each
        /// property needs a message keyed by its RequestName, or an exception is thrown.
        /// </summary>
        public List<object[]> CreateDataFromMessage(IUdPocketCipher pocketCipher, Dictionary<string, IMessage> messages)
        {
            DevicePropertyData[] properties = propertyData.ToArray();
            List<object[]> data = CreateDataHeader(properties);
            // Despite its name, this is the first value row (data[1]). The zoned, DIAG and GENERIC
            // paths fill only this row.
            object[] headers = CreateEmptyRow(properties);
            data.Add(headers);
            for (int i = 0; i < properties.Length; i++)
            {
                DevicePropertyData property = properties[i];
                IMessage message;
                if (messages.Count == 1)
                {
                    message = messages.First().Value;
                }
                else
                {
                    if (!messages.ContainsKey(property.RequestName))
                        throw new Exception($"Message with id {property.RequestName} not found in dictionary.");
                    message = messages[property.RequestName];
                }
                // Appendix values are set on the message again before each property is read.
                AddAttributes(message);
                switch (parsingType)
                {
                    case "CLASSIC":
                        // A message with Count 0 is read once at index 0; otherwise its entries
                        // 1..Count are read.
                        if (message.Count == 0)
                        {
                            if (!AddZonedProperty(pocketCipher, message, property, headers, i))
                                continue;
                        }
                        else
                        {
                            if (!AddIndexedProperty(pocketCipher, message, property, data, headers, i, properties.Length))
                                continue;
                        }
                        break;
                    case "DIAG":
                        if (message.Count == 0)
                        {
                            if (!AddZonedProperty(pocketCipher, message, property, headers, i))
                                continue;
                        }
                        else
                        {
                            if (!AddIndexedPropertyDiag(pocketCipher, message, property, headers, i))
                                continue;
                        }
                        break;
                    case "GENERIC":
                        headers[i] = DBNull.Value;
                        // Reads a single value at the property's own Index. A non-Ok status leaves
                        // the cell DBNull and skips the index column.
                        if (property.IsEnable(pocketCipher, propertyData, message, indexProperty))
                        {
                            if (property.GetPropertyStatus(message) != PropertyStatus.Ok)
                                continue;

                            if (property.Index == 0)
                                headers[i] = property.GetPropertyValue(pocketCipher, message, 0);
                            else
                                headers[i] = property.GetPropertyValue(pocketCipher, message, property.Index);
                        }
                        if (indexProperty != null)
                            headers[headers.Length - 1] = (int)message.GetProperty(indexProperty.PropertyName, 0, typeof(int));
                        break;
                }
            }
            return data;
        }
        /// <summary>
        /// In non-DIAG mode, names and values are one SQL row. In DIAG mode each element of values
        /// is an object[] row, so values.Length becomes msg.Count and entry i takes values[i - 1].
        /// A column missing from names yields null as the value.
        /// </summary>
        public void CreateMessageDataFromSQL(IUdPocketCipher pocketCipher, IMessage msg, object[] names, object[] values)
        {
            AddAttributes(msg);
            //Skip if no info in frame
            if (!msg.Info.Properties.Any())
            {
                return;
            }
            if (parsingType != "DIAG")
            {
                foreach (DevicePropertyData prop in propertyData)
                {
                    object value = GetData(prop.Name, names, values);
                    bool added = false;
                    foreach (IPropertyInfo prosInfo in msg.Info.Properties)
                    {
                        // A property is written only when the message info declares its driver
                        // property, the message id contains its RequestName, and its status is not
                        // DeviceAnswerMissing.
                        if (msg.Info.Id.Contains(prop.RequestName) && prosInfo.Id == prop.DrvPropertyName)
                        {
                            added = true;
                            break;
                        }
                    }
                    if (added && prop.GetPropertyStatus(msg, prop.Index) != PropertyStatus.DeviceAnswerMissing)
                        prop.SetPropertyValue(pocketCipher, msg, value);
                }
            }
            else
            {
                msg.Count = values.Length;
                for (int i = 1; i <= values.Length; i++)
                {
                    object[] rowData = (object[])values[i - 1];
                    foreach (DevicePropertyData prop in propertyData)
                    {
                        object value = GetData(prop.Name, names, rowData);
                        bool added = false;
                        foreach (IPropertyInfo prosInfo in msg.Info.Properties)
                        {
                            if (prosInfo.Id == prop.DrvPropertyName)
                            {
                                added = true;
                                break;
                            }
                        }
                        if (added && prop.GetPropertyStatus(msg, i) != PropertyStatus.DeviceAnswerMissing)
                            prop.SetPropertyValue(pocketCipher, msg, value, i);
                    }
                }
            }
        }
        /// <summary>
        /// Returns null when the table holds only the name row. Outside DIAG mode it returns the
        /// first row whose column name equals index. In DIAG mode it returns every match packed as
        /// an object[] of rows, the shape CreateMessageDataFromSQL expects. A column value that is
        /// neither int nor null, such as DBNull or a long, throws InvalidCastException on the int?
        /// cast.
        /// </summary>
        public object[] FindData(string name, int index, List<object[]> all_data)
        {
            if (all_data.Count <= 1)
                return null;
            object[] names = all_data[0];
            if (parsingType != "DIAG")
            {
                for (int i = 1; i < all_data.Count; i++)
                {
                    object[] values = all_data[i];
                    int? idx = (int?)GetData(name, names, values);
                    if (idx != null && idx == index)
                        return values;
                }
            }
            else
            {
                List<object> rows = new List<object>();
                for (int i = 1; i < all_data.Count; i++)
                {
                    object[] values = all_data[i];
                    int? idx = (int?)GetData(name, names, values);
                    if (idx != null && idx == index)
                        rows.Add(values);
                }
                if (rows.Count == 0)
                    return null;
                return rows.ToArray();
            }
            return null;
        }
        /// <summary>
        /// Matches column names case-insensitively, unlike the case-sensitive helpers in
        /// DiagnosticsExtensions. A missing column and a null value both return null.
        /// </summary>
        private object GetData(string name, object[] names, object[] values)
        {
            for (int i = 0; i < names.Length; i++)
            {
                if (names[i].ToString().Equals(name, StringComparison.OrdinalIgnoreCase))
                {
                    return values[i];
                }
            }
            return null;
        }
        /// <summary>
        /// Every appendix value is written at index 0; the stored type is not used.
        /// </summary>
        private void AddAttributes(IMessage msg)
        {
            foreach (var attribute in attributes)
            {
                string propertyName = attribute[0].ToString();
                string type = attribute[1].ToString(); // Not used for the moment 
                object value = attribute[2];
                msg.SetProperty(propertyName, 0, value);
            }
        }
        /// <summary>
        /// The cell starts as DBNull and keeps it when the property is disabled or its status is
        /// not Ok. In the Ok and disabled cases the index column is filled too, and the method
        /// returns true.
        /// </summary>
        private bool AddZonedProperty(IUdPocketCipher pocketCipher, IMessage message, DevicePropertyData property, object[] data, int row)
        {
            data[row] = DBNull.Value;
            if (property.IsEnable(pocketCipher, propertyData, message, indexProperty))
            {
                if (property.GetPropertyStatus(message, 0) != PropertyStatus.Ok)
                    return false;
                data[row] = property.GetPropertyValue(pocketCipher, message, 0);
            }
            if (indexProperty != null)
                data[data.Length - 1] = message.GetProperty(indexProperty.PropertyName, 0, typeof(int));
            return true;
        }
        /// <summary>
        /// Ensures rows 1..Count exist, then writes entry i into data[i]. The index column counts
        /// up from the message's base index: base 5 with Count 3 gives 5, 6 and 7. Rows created by
        /// AddData start with null cells rather than DBNull. The first non-Ok entry stops the loop,
        /// so later entries stay unset.
        /// </summary>
        private bool AddIndexedProperty(IUdPocketCipher pocketCipher, IMessage message, DevicePropertyData property, List<object[]> data, object[] headers, int row, int count)
        {
            AddData(data, message.Count, headers.Length);
            for (int i = 1; i <= message.Count; i++)
            {
                if (property.IsEnable(pocketCipher, propertyData, message, indexProperty))
                {
                    if (property.GetPropertyStatus(message, i) != PropertyStatus.Ok)
                        return false;

                    data[i][row] = property.GetPropertyValue(pocketCipher, message, i);
                }
                if (indexProperty != null)
                    data[i][headers.Length - 1] = (int)message.GetProperty(indexProperty.PropertyName, 0, typeof(int)) + i - 1;
            }
            return true;
        }
        /// <summary>
        /// The cell holds an object[] of Count values, with entry i at position i - 1. The index
        /// column gets only the base index, written once. The first non-Ok entry returns false
        /// before the index column is written.
        /// </summary>
        private bool AddIndexedPropertyDiag(IUdPocketCipher pocketCipher, IMessage message, DevicePropertyData property, object[] data, int row)
        {
            object[] diagValues = new object[message.Count];
            data[row] = diagValues;
            for (int i = 1; i <= message.Count; i++)
            {
                if (property.IsEnable(pocketCipher, propertyData, message, indexProperty))
                {
                    if (property.GetPropertyStatus(message, i) != PropertyStatus.Ok)
                        return false;
                    diagValues[i - 1] = property.GetPropertyValue(pocketCipher, message, i);
                }
            }
            if (indexProperty != null)
                data[data.Length - 1] = message.GetProperty(indexProperty.PropertyName, 0, typeof(int));
            return true;
        }
        /// <summary>
        /// Makes one slot per property, plus a last slot for the index column when one exists. For
        /// example, 4 properties with a deviceselect give 5 slots, all DBNull.
        /// </summary>
        private object[] CreateEmptyRow(DevicePropertyData[] properties)
        {
            int count = properties.Length;
            int extraCount;
            if (indexProperty == null)
                extraCount = 0;
            else
                extraCount = 1;
            object[] headers = new object[count + extraCount];
            for (int i = 0; i < headers.Length; i++)
            {
                headers[i] = DBNull.Value;
            }
            return headers;
        }
        private List<object[]> CreateDataHeader(DevicePropertyData[] properties)
        {
            List<object[]> result = new List<object[]>();
            object[] headers = CreateEmptyRow(properties);
            for (int i = 0; i < properties.Length; i++)
            {
                headers[i] = properties[i].SQLName;
            }
            if (indexProperty != null)
                headers[headers.Length - 1] = indexProperty.SQLName;
            result.Add(headers);
            return result;
        }
        /// <summary>
        /// Grows the list until it holds at least messagesCount rows after the name row and never
        /// shrinks it. Later properties therefore write into the rows created for earlier ones.
        /// </summary>
        private void AddData(List<object[]> data, int messagesCount, int propertiesCount)
        {
            while (data.Count - 1 < messagesCount)
            {
                object[] allvalues = new object[propertiesCount];
                data.Add(allvalues);
            }
        }
    }
}
