// The download of the panel's blocks into the database and the synchronisation report's comparison
// (DownloadOperation.DefinitionLoaded, SynchronizeOperation), which no family holds: written from their
// callers on the session framework (PanelConnection.Framework.cs); a synchronisation with the database as
// master (SynchronizationDLMaster) puts the database's differing records on the panel. The synchronization
// definition names
// the blocks as the family's entities definition names its devices (044 XmlBasicPropertyParser):
// DeviceConfiguration elements with DeviceName, TableName and RecordsLimit, here with the index column
// (IndexField) and the record's fields (Field elements: the panel's property, the table's column). Each
// record is read with the request this file names Ats:ReadRecord (DeviceType, Index), and written or deleted
// with Ats:WriteRecord and Ats:DeleteRecord, as the family's
// other requests are named (Ats:QueryDeviceStatus); the family's message driver file names it (a real
// panel may differ). A record the panel answers without its first field is one it doesn't hold.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Xml;
using Ace;
using IXRIREL.Config;
using IXRIREL.Panel.Connection.Synchronization;

namespace IXRIREL.Panel.Connection
{
    /// <summary>
    /// A block of the synchronization definition: a device type's records, the table they go to,
    /// its index column and the fields of a record.
    /// </summary>
    internal sealed class DownloadBlock
    {
        internal string DeviceName;
        internal string TableName;
        internal string IndexField;
        internal int RecordsLimit;
        internal KeyValuePair<string, string>[] Fields;

        /// <summary>
        /// The blocks of the definition file, in file order.
        /// </summary>
        internal static IList<DownloadBlock> Read(string definition)
        {
            var document = new XmlDocument();
            document.XmlResolver = null;
            using (var stream = new LoaderStream(definition))
            {
                document.Load(stream);
            }

            var blocks = new List<DownloadBlock>();
            foreach (XmlElement block in document.GetElementsByTagName("DeviceConfiguration"))
            {
                blocks.Add(new DownloadBlock
                {
                    DeviceName = block.GetAttribute("DeviceName"),
                    TableName = block.GetAttribute("TableName"),
                    IndexField = block.GetAttribute("IndexField"),
                    RecordsLimit = int.Parse(block.GetAttribute("RecordsLimit"), CultureInfo.InvariantCulture),
                    Fields = block.GetElementsByTagName("Field").Cast<XmlElement>().Select(field => new KeyValuePair<string, string>(field.GetAttribute("Property"), field.GetAttribute("Column"))).ToArray()
                });
            }

            return blocks;
        }

        /// <summary>
        /// The record's fields as the panel holds them, by column; null when the panel holds no
        /// record at the index.
        /// </summary>
        internal IDictionary<string, object> ReadPanel(PanelConnection connection, int index)
        {
            IMessage request = connection.CreateMessage("Ats:ReadRecord");
            request.SetProperty("DeviceType", 0, DeviceName);
            request.SetProperty("Index", 0, index);
            IMessage response = connection.EndSendRequest(connection.BeginSendRequest(request, null));

            if (Fields.Length == 0 || response.GetPropertyStatus(Fields[0].Key, 0) != PropertyStatus.Ok)
            {
                return null;
            }

            var record = new Dictionary<string, object>();
            foreach (KeyValuePair<string, string> field in Fields)
            {
                record[field.Value] = response.GetPropertyStatus(field.Key, 0) == PropertyStatus.Ok ? response.GetProperty(field.Key, 0, typeof(string)) : null;
            }

            return record;
        }

        /// <summary>
        /// Puts the database's record on the panel (Ats:WriteRecord with the record's fields); a
        /// record the database doesn't hold is deleted there (Ats:DeleteRecord).
        /// </summary>
        internal void WritePanel(PanelConnection connection, int index, IDictionary<string, object> record)
        {
            IMessage request = connection.CreateMessage(record == null ? "Ats:DeleteRecord" : "Ats:WriteRecord");
            request.SetProperty("DeviceType", 0, DeviceName);
            request.SetProperty("Index", 0, index);
            if (record != null)
            {
                foreach (KeyValuePair<string, string> field in Fields)
                {
                    if (record[field.Value] != null)
                    {
                        request.SetProperty(field.Key, 0, record[field.Value]);
                    }
                }
            }

            connection.EndSendRequest(connection.BeginSendRequest(request, null));
        }

        /// <summary>
        /// The record's columns as the database holds them for the panel; null when it has no row
        /// at the index.
        /// </summary>
        internal IDictionary<string, object> ReadDatabase(IDbConnection database, int panelId, int index)
        {
            using (IDbCommand command = database.CreateCommand())
            {
                command.CommandText = string.Format("SELECT {0} FROM [{1}] WHERE [Area] = @area AND [{2}] = @index", string.Join(", ", Fields.Select(field => "[" + field.Value + "]")), TableName, IndexField);
                AddParameter(command, "@area", panelId);
                AddParameter(command, "@index", index);
                using (IDataReader reader = command.ExecuteReader())
                {
                    if (!reader.Read())
                    {
                        return null;
                    }

                    var record = new Dictionary<string, object>();
                    for (int column = 0; column < Fields.Length; column++)
                    {
                        record[Fields[column].Value] = reader.IsDBNull(column) ? null : Convert.ToString(reader.GetValue(column), CultureInfo.InvariantCulture);
                    }

                    return record;
                }
            }
        }

        /// <summary>
        /// Puts the panel's record in the database in place of the panel's row at the index; a
        /// record the panel doesn't hold leaves no row.
        /// </summary>
        internal void Write(IDbConnection database, int panelId, int index, IDictionary<string, object> record)
        {
            using (IDbCommand command = database.CreateCommand())
            {
                command.CommandText = string.Format("DELETE FROM [{0}] WHERE [Area] = @area AND [{1}] = @index", TableName, IndexField);
                AddParameter(command, "@area", panelId);
                AddParameter(command, "@index", index);
                command.ExecuteNonQuery();
            }

            if (record == null)
            {
                return;
            }

            using (IDbCommand command = database.CreateCommand())
            {
                command.CommandText = string.Format("INSERT INTO [{0}] ([Area], [{1}]{2}) VALUES (@area, @index{3})", TableName, IndexField, string.Concat(Fields.Select(field => ", [" + field.Value + "]")), string.Concat(Fields.Select((field, column) => ", @p" + column)));
                AddParameter(command, "@area", panelId);
                AddParameter(command, "@index", index);
                for (int column = 0; column < Fields.Length; column++)
                {
                    AddParameter(command, "@p" + column, record[Fields[column].Value] ?? DBNull.Value);
                }

                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// How the record differs: only the panel holds it, only the database, both with other
        /// values, or not at all.
        /// </summary>
        internal static RecordChangedStatus Compare(IDictionary<string, object> panel, IDictionary<string, object> database)
        {
            if (panel == null)
            {
                return database == null ? RecordChangedStatus.Normal : RecordChangedStatus.Database;
            }

            if (database == null)
            {
                return RecordChangedStatus.Panel;
            }

            return panel.All(field => object.Equals(field.Value, database[field.Key])) ? RecordChangedStatus.Normal : RecordChangedStatus.Both;
        }

        private static void AddParameter(IDbCommand command, string name, object value)
        {
            IDbDataParameter parameter = command.CreateParameter();
            parameter.ParameterName = name;
            parameter.Value = value;
            command.Parameters.Add(parameter);
        }
    }
}
