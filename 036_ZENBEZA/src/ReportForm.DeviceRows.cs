/*
 * Lists device rows by reusing the form's shared Command, binding the item index, mode and panel
 * id as parameters. The rows are read lazily as the caller enumerates.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

internal sealed partial class ReportForm : Form {
	/// <summary>
	/// The GetRows
	/// </summary>
	/// <returns>The <see cref="IEnumerable{UIDeviceData}"/></returns>
	IEnumerable<UIDeviceData> GetRows() {
		Command.CommandText = ListSql;
		// The parameters are cleared so that values left from any earlier use of the shared
		// command are not sent with this query.
		Command.Parameters.Clear();

		Command.AddParameter(StringTable.GetString2(908895601), DbType.Int32).Value = ItemIndex;
		Command.AddParameter(StringTable.GetString2(908890857), DbType.Int32).Value = Mode;
		Command.AddParameter("@Type", DbType.Int32).Value = PanelId;


		using (var sqlReader = Command.ExecuteReader()) {
			while (sqlReader.Read()) {
				yield return new UIDeviceData(sqlReader.GetInt32(0), sqlReader.GetInt32(1), sqlReader.GetString(2));
			}
		}
	}
}
