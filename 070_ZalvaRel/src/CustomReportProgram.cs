/*
 * Adds a custom-report menu to the host and rebuilds its entries each time the menu opens, from
 * the stored queries that the provider's configuration lists under a root read from the queries
 * XML. A stored query is a list of section names joined by '|' and stored as UTF-8 bytes. From the
 * menu the user can create, edit, delete or run a query. Running it asks for a file name on the UI
 * thread, then on a thread-pool thread builds SQL from matching XML fragments, streams the rows
 * through CustomReportXmlWriter into the file and opens it. The shared queries navigator is locked
 * while it is read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml.XPath;
using UdPluginApi.Utilities;
using ZalvaRel;
using ZalvaRel.CustomReports;

sealed class CustomReportProgram : IUdCustomReportProgram {
	readonly IUdFailureLog logger;
	readonly IUdCustomReportsProvider provider;
	/// <summary>
	/// Also read from thread-pool work, so GetQueries and GetQueriesRoot lock on it while they use
	/// it.
	/// </summary>
	readonly XPathNavigator queries;

	internal CustomReportProgram(IUdFailureLog logger, IUdCustomReportsProvider provider, XPathNavigator queries) {
		this.logger = logger;
		this.provider = provider;
		this.queries = queries;
	}

	void IUdCustomReportProgram.SetupMenu(int transaction, IDbCommand command, ToolStripDropDownItem menu) {
		// The items are rebuilt on every opening, so the lists show any queries added or deleted
		// since the menu last opened.
		menu.DropDownOpening += (sender, e) => SetupMenu(transaction, command, menu.DropDown.Items);
	}

	#region Utility methods.

	/// <summary>
	/// Replaces each invalid file-name character with '_' and appends the time in universal
	/// sortable format plus the configured extension. For example "Q|1" becomes "Q_1 -
	/// &lt;time&gt;&lt;ext&gt;". Returns the chosen full path, or null if the dialog is cancelled.
	/// </summary>
	static string GetSaveFileName(string file, DateTime time) {
		// Need to sanitize the file name before.
		var invalid = Path.GetInvalidFileNameChars();
		var index = file.IndexOfAny(invalid);
		if (index >= 0) {
			var name = file.ToCharArray();
			while (index >= 0) {
				name[index] = '_';
				// The search runs over the unchanged string while writes go to the char copy, so
				// indexes stay aligned; searching from index + 1 moves past each hit.
				index = file.IndexOfAny(invalid, index + 1);
			}

			file = new string(name);
		}

		file = string.Format(CultureInfo.InvariantCulture, "{0} - {1:u}{2}", file, time, AppSettings.GetAppSettings()["xmlFileExtension"]);
		using (var dialog = new SaveFileDialog()) {
			dialog.FileName = file;
			dialog.AddExtension = true;
			dialog.DefaultExt = AppSettings.GetAppSettings()["xmlFileExtension"];
			dialog.Filter = string.Format(CultureInfo.InvariantCulture, "{0} (*{1})|*{1}", ResourceStrings.ResourceText11(), AppSettings.GetAppSettings()["xmlFileExtension"]);
			return dialog.ShowDialog() == DialogResult.OK ? Path.GetFullPath(dialog.FileName) : null;
		}
	}

	XPathNavigator GetQueries() {
		lock (queries) {
			// Callers get their own navigator, so only the copy step needs the lock.
			return queries.CreateNavigator();
		}
	}

	string GetQueriesRoot() {
		lock (queries) {
			return queries.SelectSingleNode("queriesRoot").Value;
		}
	}

	#endregion
	#region Main menu methods.

	void SetupMenu(int transaction, IDbCommand command, ToolStripItemCollection items) {
		var queries = GetStoredQueries();
		items.Clear();
		items.Add(new ToolStripMenuItem(ResourceStrings.ResourceText12(), null, EditQueries));
		items.Add(SetupMenu(ResourceStrings.ResourceText09(), queries, EditStoredQuery));
		items.Add(SetupMenu(ResourceStrings.ResourceText05(), queries, DeleteStoredQuery));
		items.Add(SetupMenu(ResourceStrings.ResourceText10(), queries, SaveQuery));
	}

	void EditQueries() {
		try {
			using (var dialog = new ReportOptionsControl(provider, GetQueries())) {
				var root = GetQueriesRoot();
				// A Write with overwrite false is tried first. If it returns false the user picks:
				// Yes writes again with overwrite and stops, Cancel stops, and No shows the dialog
				// again.
				while (dialog.ShowDialog() == DialogResult.OK) {
					var leafName = dialog.DeviceTemplateName;
					var leafData = dialog.DeviceNames;
					// Section names must not contain '|', because GetStoredQueryData splits on it
					// to get the list back.
					var bytes = System.Text.Encoding.UTF8.GetBytes(string.Join("|", leafData));
					using (var configuration = provider.GetConfiguration()) {
						if (configuration.Write(root, leafName, bytes, false))
							break; }
					switch (MessageBox.Show(ResourceStrings.ResourceText14(), ResourceStrings.ResourceText19(), MessageBoxButtons.YesNoCancel)) {
					case DialogResult.Yes:
						using (var configuration = provider.GetConfiguration())
							configuration.Write(root, leafName, bytes, true);
						return;
					case DialogResult.Cancel: return;
					case DialogResult.No: break;
					}
				}
			}
		} catch (Exception e) {
			// Failures go to the failure log when it is on, and always to the provider.
			if (logger.LogOn)
				logger.Write(string.Format("UdCustomReportProgram.EditQueries(){0}", e));
			provider.Log(e); }
	}

	#endregion
	#region Query management methods.

	ToolStripItem SetupMenu(string name, string[] list, Action<string> action) {
		// With no queries the entry is disabled but keeps one blank child, so it still shows as a
		// submenu.
		if (list.Length == 0) {
			var noQueryItem = new ToolStripMenuItem(name) {
				Enabled = false
			};
			noQueryItem.DropDownItems.Add(string.Empty);
			return noQueryItem;
		}

		Action<string> menuAction = queryName => action(queryName);
		var text = name;
		var queryItems = list.Select(queryName => {
			var queryItem = new ToolStripMenuItem(queryName);
			// Each closure captures its own queryName, so a click passes the name of the item that
			// was clicked.
			queryItem.Click += (sender, e) => menuAction(queryName);
			return queryItem; }).ToArray();
		return new ToolStripMenuItem(text, null, queryItems);
	}

	string[] GetStoredQueries() {
		try {
			using (var configuration = provider.GetConfiguration())
				return configuration.List(GetQueriesRoot()); }
		catch (Exception e) {
			provider.Log(e);
			return new string[] { }; }
	}

	string[] GetStoredQueryData(string root, string leafName) {
		using (var configuration = provider.GetConfiguration()) {
			var data = configuration.Read(root, leafName);
			return System.Text.Encoding.UTF8.GetString(data).Split('|'); }
	}

	void EditStoredQuery(string leafName) {
		using (var dialog = new ReportOptionsControl(provider, GetQueries())) {
			var root = GetQueriesRoot();
			dialog.DeviceTemplateName = leafName;
			dialog.DeviceNames = GetStoredQueryData(root, leafName);
			if (dialog.ShowDialog() == DialogResult.OK) {
				// Overwrite stored query.
				var newLeafName = dialog.DeviceTemplateName;
				var newLeafData = dialog.DeviceNames;
				var bytes = System.Text.Encoding.UTF8.GetBytes(string.Join("|", newLeafData));
				using (var configuration = provider.GetConfiguration())
					configuration.Write(root, newLeafName, bytes, true); }
		}
	}

	void DeleteStoredQuery(string leafName) {
		using (var configuration = provider.GetConfiguration())
			configuration.Delete(GetQueriesRoot(), leafName);
	}

	#endregion
	#region Transaction management methods.

	void SaveQuery(string leafName) {
		var root = GetQueriesRoot();
		var query = GetStoredQueryData(root, leafName);
		// The time is read once, so the file name and the report header show the same moment.
		var time = DateTime.Now;
		var file = GetSaveFileName(leafName, time);
		// A cancelled dialog gives null and nothing runs. The query itself runs off the UI thread,
		// and its exceptions are caught inside SaveQueryTransaction.
		if (!string.IsNullOrEmpty(file))
			ThreadPool.QueueUserWorkItem((state) => {
				SaveQueryTransaction(leafName, file, time, root, query);
			});
	}

	void SaveQueryTransaction(string leafName, string file, DateTime reportTime, string root, string[] leafData) {
		try {
			var device = new DeviceInfo(provider);
			var questions = new List<KeyValuePair<string, string>>();
			var statement = RunQuery(device, leafData, questions);
			using (var connection = provider.CreateDatabaseConnection()) {
				using (var command = connection.CreateCommand()) {
					// The timeout is read from customReports.timeout, with a default of 300
					// seconds when the key is missing or not a number.
					command.CommandTimeout = int.TryParse(ConfigurationManager.AppSettings["customReports.timeout"], out int timeout) ? timeout : 300;
					command.CommandText = statement;
					provider.PrepareReportQuery(command, root);
					using (var reader = command.ExecuteReader())
					using (IBulkWriter writer = new CustomReportXmlWriter(provider, device, file, questions)) {
						writer.Write(leafName, reportTime);
						// The report header is always written. The second Write and the Flush
						// happen only when at least one row came back, and each row is written in
						// turn.
						if (reader.Read()) {
							writer.Write();
							do {
								writer.Write(reader);
							} while (reader.Read());
							writer.Flush();
						}
						writer.Cancel();
					} }
				connection.Close(); }
			// Runs after the writer, reader and connection are disposed, and opens the file in its
			// associated program.
			Process.Start(file);
		} catch (Exception e) {
			if (logger.LogOn)
				logger.Write(string.Format("UdCustomReportProgram.SaveQueryTransaction(\"{0}\", \"{1}\", {2:s}, \"{3}\", \"{4}\"){5}", leafName, file, reportTime, root, leafData, e));
			provider.Log(e); }
	}

	#endregion
	#region Select SQL statement methods.

	string RunQuery(DeviceInfo device, string[] leafData, IList<KeyValuePair<string, string>> questions) {
		var queries = GetQueries();
		var select = new System.Text.StringBuilder();
		// The first entry is a heading with a null description; each matched section then adds its
		// formatted name and description.
		questions.Add(new KeyValuePair<string, string>(ResourceStrings.ResourceText13(), null));
		select.AppendLine(queries.SelectSingleNode("commonPart").Value);
		var union = new System.Text.StringBuilder("key");
		foreach (var section in leafData) {
			var query = string.Format("query[@name='{0}']", section);
			var queryNodes = queries.Select("queries/" + query);
			if (queryNodes == null) continue;
			foreach (XPathNavigator queryNode in queryNodes) {
				var forVersion = queryNode.SelectSingleNode("forVersion");
				// A node is skipped when the device version is below forVersion or above
				// fromVersion. The locale is a space-separated list, and device.Locale serves as
				// the test for each entry.
				if (forVersion != null && device.GetVersion() < int.Parse(forVersion.Value)) continue;
				var fromVersion = queryNode.SelectSingleNode("fromVersion");
				if (fromVersion != null && device.GetVersion() > int.Parse(fromVersion.Value)) continue;
				var locale = queryNode.SelectSingleNode("locale");
				if (locale != null && !Array.Exists(locale.Value.Split(' '), device.Locale)) continue;
				union.Append("UNION ALL ").Append(query);
				var description = queryNode.SelectSingleNode("description");
				questions.Add(new KeyValuePair<string, string>(provider.FormatDescription(section), description != null ? description.Value : null));
				select.Append("/*").AppendLine(queryNode.Value);
				// Only the first node that fits is used for each section.
				break;
			}
		}

		foreach (XPathNavigator queryNode in queries.Select("queries/query[@derived='" + union.ToString() + "']"))
			select.AppendLine(queryNode.Value);
		string context;
		// A version-specific context such as "7context" for version 7 takes priority over the
		// plain "context" node.
		context = string.Format("queries/query[@name='{0}context']", device.GetVersion());
		XPathNavigator rangeNode = queries.SelectSingleNode(context);
		if (rangeNode == null)
			rangeNode = queries.SelectSingleNode("queries/query[@name='context']");
		select.AppendLine(rangeNode.Value);
		return select.ToString();
	}

	#endregion
	#region Menu event handler methods.

	void EditQueries(object sender, EventArgs e) {
		EditQueries();
	}

	#endregion
}
