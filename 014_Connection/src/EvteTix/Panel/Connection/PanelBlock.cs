// The blocks of a panel model's synchronization definition, as the download and the synchronization
// report (PanelConnection.Framework.cs: DownloadOperation, SynchronizeOperation) read them: no family
// holds the definition files or their reader, so their form is written here in its plainest form:
//   <Synchronization>
//     <Block Type="record type" Request="the panel's record request" Write="the panel's record write request"
//            Table="table" Key="index column" First="first index" Last="last index" [Used="the in-use flag"]>
//       <Field Property="reply property" Column="column" />
//     </Block>
//   </Synchronization>
// A record is asked for and written with its index ("Index"); the table's rows are the panel's (PanelId).
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Xml;
using Ace;
using EvteTix.Panel.Connection.Synchronization;
using ZalvaRel.Extensions;

namespace EvteTix.Panel.Connection
{
    /// <summary>
    /// One block of the definition: a range of the panel's records and the table they are kept in.
    /// </summary>
    internal sealed class PanelBlock
    {
        private readonly string request;
        private readonly string write;
        private readonly string table;
        private readonly string key;
        private readonly string used;
        private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        private PanelBlock(XmlElement block)
        {
            Type = int.Parse(block.GetAttribute("Type"), CultureInfo.InvariantCulture);
            First = int.Parse(block.GetAttribute("First"), CultureInfo.InvariantCulture);
            Last = int.Parse(block.GetAttribute("Last"), CultureInfo.InvariantCulture);
            request = block.GetAttribute("Request");
            write = block.GetAttribute("Write");
            table = block.GetAttribute("Table");
            key = block.GetAttribute("Key");
            used = block.GetAttribute("Used");

            foreach (XmlElement field in block.GetElementsByTagName("Field"))
            {
                fields.Add(new KeyValuePair<string, string>(field.GetAttribute("Property"), field.GetAttribute("Column")));
            }
        }

        internal int Type { get; }

        internal int First { get; }

        internal int Last { get; }

        internal static IList<PanelBlock> Read(XmlDocument definition)
        {
            List<PanelBlock> blocks = new List<PanelBlock>();

            foreach (XmlElement block in definition.GetElementsByTagName("Block"))
            {
                blocks.Add(new PanelBlock(block));
            }

            return blocks;
        }

        /// <summary>
        /// The panel's records of the block by index (column values by column); a record the panel
        /// doesn't use is left out.
        /// </summary>
        internal IDictionary<int, object[]> ReadPanel(PanelConnection connection)
        {
            Dictionary<int, object[]> records = new Dictionary<int, object[]>();

            for (int index = First; index <= Last; index++)
            {
                IMessage query = connection.CreateMessage(request);

                query.SetProperty("Index", 0, index);

                IMessage reply = connection.EndSendRequest(connection.BeginSendRequest(query, null));

                if (used.Length > 0 && !(bool)reply.GetProperty(used, 0, typeof(bool)))
                {
                    continue;
                }

                object[] values = new object[fields.Count];

                for (int i = 0; i < fields.Count; i++)
                {
                    values[i] = reply.GetPropertyStatus(fields[i].Key, 0) == PropertyStatus.Ok ? reply.GetProperty(fields[i].Key, 0, null) : null;
                }

                records[index] = values;
            }

            return records;
        }

        /// <summary>
        /// The block's rows of the panel in the database by index.
        /// </summary>
        internal IDictionary<int, object[]> ReadDatabase(IDbConnection database, int panelId)
        {
            Dictionary<int, object[]> records = new Dictionary<int, object[]>();

            using (IDbCommand command = database.CreateCommand())
            {
                command.CommandText = string.Format(CultureInfo.InvariantCulture, "SELECT [{0}]{1} FROM [{2}] WHERE PanelId = @PanelId AND [{0}] BETWEEN @First AND @Last", key, Columns(", [", "]"), table);
                command.AddParameter("@PanelId", DbType.Int32).Value = panelId;
                command.AddParameter("@First", DbType.Int32).Value = First;
                command.AddParameter("@Last", DbType.Int32).Value = Last;

                using (IDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        object[] values = new object[fields.Count];

                        for (int i = 0; i < fields.Count; i++)
                        {
                            values[i] = reader.IsDBNull(i + 1) ? null : reader.GetValue(i + 1);
                        }

                        records[Convert.ToInt32(reader.GetValue(0), CultureInfo.InvariantCulture)] = values;
                    }
                }
            }

            return records;
        }

        /// <summary>
        /// The state of each record of the block: only in the database (to add to the panel), only in
        /// the panel (to delete from it), in both but different, or the same.
        /// </summary>
        internal ChangeRange<RecordChangedStatus> Compare(IDictionary<int, object[]> panel, IDictionary<int, object[]> database)
        {
            ChangeRange<RecordChangedStatus> states = new ChangeRange<RecordChangedStatus>(First, Last);

            for (int index = First; index <= Last; index++)
            {
                object[] inPanel;
                object[] inDatabase;
                bool onPanel = panel.TryGetValue(index, out inPanel);
                bool onDatabase = database.TryGetValue(index, out inDatabase);

                if (onPanel && onDatabase)
                {
                    states[index] = SameValues(inPanel, inDatabase) ? RecordChangedStatus.Normal : RecordChangedStatus.Both;
                }
                else if (onDatabase)
                {
                    states[index] = RecordChangedStatus.Database;
                }
                else if (onPanel)
                {
                    states[index] = RecordChangedStatus.Panel;
                }
            }

            return states;
        }

        /// <summary>
        /// Makes the database's rows of the block the panel's records: all rows are written again.
        /// </summary>
        internal void Write(IDbConnection database, int panelId, IDictionary<int, object[]> panel)
        {
            for (int index = First; index <= Last; index++)
            {
                Delete(database, panelId, index);

                object[] values;

                if (panel.TryGetValue(index, out values))
                {
                    Insert(database, panelId, index, values);
                }
            }
        }

        /// <summary>
        /// Puts the database's records that differ from the panel's on the panel (the write request
        /// with the record's index, in-use flag and fields); a record only the panel holds is
        /// written unused.
        /// </summary>
        internal void WritePanel(PanelConnection connection, IDictionary<int, object[]> panel, IDictionary<int, object[]> database)
        {
            ChangeRange<RecordChangedStatus> states = Compare(panel, database);

            for (int index = First; index <= Last; index++)
            {
                if (states[index] == RecordChangedStatus.Normal)
                {
                    continue;
                }

                IMessage record = connection.CreateMessage(write);
                object[] values;
                bool stored = database.TryGetValue(index, out values);

                record.SetProperty("Index", 0, index);

                if (used.Length > 0)
                {
                    record.SetProperty(used, 0, stored);
                }

                for (int i = 0; stored && i < fields.Count; i++)
                {
                    if (values[i] != null)
                    {
                        record.SetProperty(fields[i].Key, 0, values[i]);
                    }
                }

                connection.EndSendRequest(connection.BeginSendRequest(record, null));
            }
        }

        private void Delete(IDbConnection database, int panelId, int index)
        {
            using (IDbCommand command = database.CreateCommand())
            {
                command.CommandText = string.Format(CultureInfo.InvariantCulture, "DELETE FROM [{0}] WHERE PanelId = @PanelId AND [{1}] = @Index", table, key);
                command.AddParameter("@PanelId", DbType.Int32).Value = panelId;
                command.AddParameter("@Index", DbType.Int32).Value = index;
                command.ExecuteNonQuery();
            }
        }

        private void Insert(IDbConnection database, int panelId, int index, object[] values)
        {
            using (IDbCommand command = database.CreateCommand())
            {
                string names = string.Empty;

                for (int i = 0; i < fields.Count; i++)
                {
                    names += ", @Field" + i.ToString(CultureInfo.InvariantCulture);
                    command.AddParameter("@Field" + i.ToString(CultureInfo.InvariantCulture), DbType.Object).Value = values[i] ?? DBNull.Value;
                }

                command.CommandText = string.Format(CultureInfo.InvariantCulture, "INSERT INTO [{0}] (PanelId, [{1}]{2}) VALUES (@PanelId, @Index{3})", table, key, Columns(", [", "]"), names);
                command.AddParameter("@PanelId", DbType.Int32).Value = panelId;
                command.AddParameter("@Index", DbType.Int32).Value = index;
                command.ExecuteNonQuery();
            }
        }

        private string Columns(string before, string after)
        {
            string columns = string.Empty;

            foreach (KeyValuePair<string, string> field in fields)
            {
                columns += before + field.Value + after;
            }

            return columns;
        }

        /// <summary>
        /// Values compare by their invariant text, so a panel's number and the database's equal one
        /// of another integer type are the same.
        /// </summary>
        private static bool SameValues(object[] panel, object[] database)
        {
            for (int i = 0; i < panel.Length; i++)
            {
                if (!string.Equals(Convert.ToString(panel[i], CultureInfo.InvariantCulture), Convert.ToString(database[i], CultureInfo.InvariantCulture), StringComparison.Ordinal))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
