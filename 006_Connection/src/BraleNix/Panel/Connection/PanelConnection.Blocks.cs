// The panel's configuration blocks as the download and the synchronisation report read them
// (DownloadOperation.DefinitionLoaded, SynchronizeOperation), which no family holds: written from their
// callers. The model's synchronisation definition (a definition file of the family, not in the tree)
// names each block: its record type, the request that reads a record by its index, the reply a
// configured record comes back as and the number of records. Written in its plainest form:
//   <Synchronization><Block Type="1" Request="..." Reply="..." Index="..." Count="..."/></Synchronization>
// A record is kept as the hex text of the reply's data, in the family's PANEL_BLOCKS table (051); the
// synchronisation with the database as master sends a kept record back to the panel as that reply.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Xml;
using Ace;
using Ace.Ats;
using UdPluginApi.Utilities;
using ZalvaRel.Extensions;

namespace BraleNix.Panel.Connection
{
    /// <summary>
    /// One block of the panel's configuration.
    /// </summary>
    internal sealed class PanelBlock
    {
        internal int Type;
        internal string Request;
        internal string Reply;
        internal string Index;
        internal int Count;

        /// <summary>
        /// The blocks the definition names.
        /// </summary>
        internal static IList<PanelBlock> Read(XmlDocument definition)
        {
            var blocks = new List<PanelBlock>();
            foreach (XmlElement element in definition.SelectNodes("//Block"))
            {
                blocks.Add(new PanelBlock
                {
                    Type = int.Parse(element.GetAttribute("Type"), CultureInfo.InvariantCulture),
                    Request = element.GetAttribute("Request"),
                    Reply = element.GetAttribute("Reply"),
                    Index = element.GetAttribute("Index"),
                    Count = int.Parse(element.GetAttribute("Count"), CultureInfo.InvariantCulture)
                });
            }

            return blocks;
        }

        /// <summary>
        /// The block's configured records on the panel, by index (1 to Count): a reply of another
        /// kind means the record is not configured.
        /// </summary>
        internal IDictionary<int, string> ReadPanel(PanelConnection connection, Action<int> progress)
        {
            var records = new Dictionary<int, string>();
            for (int index = 1; index <= Count; index++)
            {
                IMessage request = connection.CreateMessage(Request);
                request.SetProperty(Index, 0, index);
                IMessage reply = connection.EndSendRequest(connection.BeginSendRequest(request, null));
                if (reply != null && StringComparer.Ordinal.Equals(reply.Info.Id, Reply))
                {
                    records.Add(index, MessageSerializer.ToHexString(reply));
                }

                progress?.Invoke(index * 100 / Count);
            }

            return records;
        }

        /// <summary>
        /// Writes a record the database keeps to the panel: its reply's data, loaded by the link's
        /// message factory in its stored form (0xAC 0xE2, the protocol type, the length, the data), is
        /// sent to the panel.
        /// </summary>
        internal void WritePanel(PanelConnection connection, string record)
        {
            var data = new byte[record.Length / 2];
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = byte.Parse(record.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }

            IMessageFactory factory = connection.CreateMessage(Reply).Factory;
            int protocolType = factory.Driver.ProtocolType;
            var stored = new MemoryStream();
            stored.Write(new byte[] { 0xAC, 0xE2, (byte)(protocolType >> 24), (byte)(protocolType >> 16), (byte)(protocolType >> 8), (byte)protocolType, (byte)(data.Length >> 8), (byte)data.Length }, 0, 8);
            stored.Write(data, 0, data.Length);
            stored.Position = 0;
            connection.EndSendRequest(connection.BeginSendRequest(factory.LoadMessage(stored), null));
        }

        /// <summary>
        /// The block's records the database keeps for the panel.
        /// </summary>
        internal IDictionary<int, string> ReadDatabase(IDbConnection database, int panelId)
        {
            var records = new Dictionary<int, string>();
            using (IDbCommand command = database.CreateCommand())
            {
                command.CommandText = "SELECT BLOCK_INDEX, DATA FROM PANEL_BLOCKS WHERE PANEL_ID = @PanelId AND BLOCK_TYPE = @Type";
                command.AddParameter("@PanelId", DbType.Int32).Value = panelId;
                command.AddParameter("@Type", DbType.Int32).Value = Type;
                using (IDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        records[Convert.ToInt32(reader.GetValue(0), CultureInfo.InvariantCulture)] = reader.GetString(1);
                    }
                }
            }

            return records;
        }

        /// <summary>
        /// Replaces the database's records of the block for the panel with the panel's.
        /// </summary>
        internal void Store(IDbConnection database, int panelId, IDictionary<int, string> records)
        {
            using (IDbTransaction transaction = database.BeginTransaction())
            {
                using (IDbCommand command = database.CreateCommand())
                {
                    command.Transaction = transaction;
                    command.CommandText = "DELETE FROM PANEL_BLOCKS WHERE PANEL_ID = @PanelId AND BLOCK_TYPE = @Type";
                    command.AddParameter("@PanelId", DbType.Int32).Value = panelId;
                    command.AddParameter("@Type", DbType.Int32).Value = Type;
                    command.ExecuteNonQuery();
                }

                foreach (KeyValuePair<int, string> record in records)
                {
                    using (IDbCommand command = database.CreateCommand())
                    {
                        command.Transaction = transaction;
                        command.CommandText = "INSERT INTO PANEL_BLOCKS (PANEL_ID, BLOCK_TYPE, BLOCK_INDEX, DATA) VALUES (@PanelId, @Type, @Index, @Data)";
                        command.AddParameter("@PanelId", DbType.Int32).Value = panelId;
                        command.AddParameter("@Type", DbType.Int32).Value = Type;
                        command.AddParameter("@Index", DbType.Int32).Value = record.Key;
                        command.AddParameter("@Data", DbType.String).Value = record.Value;
                        command.ExecuteNonQuery();
                    }
                }

                transaction.Commit();
            }
        }
    }
}
