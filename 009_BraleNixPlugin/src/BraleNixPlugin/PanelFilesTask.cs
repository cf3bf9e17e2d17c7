/*
 * Database task that takes a panel number as JSON, collects the distinct file paths stored for
 * that panel and sends them as one query request. Execute returns the panel number as JSON only
 * when paths exist, the query answers and the answer dictionary has at least one entry. Every
 * other outcome gives null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Newtonsoft.Json;

using UdPluginApi.Framework;

using ZalvaRel.Extensions;


namespace BraleNixPlugin
{
	internal sealed class PanelFilesTask : DatabaseTaskBase
	{
		private static readonly Guid CommandGroupId = new Guid("{73fbbc24-1263-4c8a-baf7-22b430de82c9}");

		private static readonly Guid CommandId = new Guid("{57f83688-d505-4c51-8ce0-1ec3f51393b6}");



		private readonly int panelNumber;




		public PanelFilesTask(IUdDbConnectionFactory connectionFactory, string arguments) : base(connectionFactory)
		{
			// The arguments must be a JSON integer such as "7"; anything else makes the
			// constructor throw.
			this.panelNumber = JsonConvert.DeserializeObject<int>(arguments);
		}

		internal override string Execute()
		{
			string[] paths = this.GetFilePaths();
			if (paths == null)
			{
				return null;
			}
			string request = JsonConvert.SerializeObject(paths);
			// The request is a JSON array of paths; the response is read as a map from int to
			// string, and only whether it is empty is checked.
			string response = this.RunQuery(PanelFilesTask.CommandGroupId, PanelFilesTask.CommandId, request);
			if (response == null)
			{
				return null;
			}
			if (!JsonConvert.DeserializeObject<IDictionary<int, string>>(response).Any())
			{
				return null;
			}
			return JsonConvert.SerializeObject(this.panelNumber);
		}

		private string[] GetFilePaths()
		{
			using (IDbCommand command = this.GetConnection().CreateCommand())
			{
				// Selects the paths of files whose PanelId belongs to any panel row with the given
				// Number.
				command.CommandText = "SELECT Path FROM [LunaFilesDb].[dbo].[Files]\r\nWHERE [PanelId] IN\r\n  (SELECT [Id] FROM [LunaFilesDb].[dbo].[Panels] WHERE [Number] = @cn);";

				command.AddParameter("@cn", DbType.Int32).Value = this.panelNumber;

				using (IDataReader reader = command.ExecuteReader())
				{
					// The set drops duplicate paths, and blank paths are skipped; an empty set
					// returns null, so Execute stops early.
					HashSet<string> paths = new HashSet<string>();
					int pathOrdinal = reader.GetOrdinal("Path");

					while (reader.Read())
					{
						string path = reader.GetString(pathOrdinal);

						if (string.IsNullOrWhiteSpace(path))
							continue;

						paths.Add(path);
					}

					return paths.Any() ? paths.ToArray() : null;
				}
			}
		}
	}
}
