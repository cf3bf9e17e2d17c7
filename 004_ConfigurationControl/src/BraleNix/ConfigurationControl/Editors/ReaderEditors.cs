// Written: the reader editors of AtsDeviceConfigurator's editor map; ReaderSlotEditor.ClearAssignments is called when a door is added.
using System.Data;

using ZalvaRel.Extensions;

/// <summary>
/// Editors of a reader's settings.
/// </summary>
internal static class ReaderEditors
{
	/// <summary>Checks readers.</summary>
	internal sealed class ReaderListEditor : CheckedListEditorBase
	{
	}

	/// <summary>Picks the slot a reader is assigned to.</summary>
	internal sealed class ReaderSlotEditor : SelectorEditorBase
	{
		/// <summary>
		/// Removes the reader slot assignments of a record of the panel.
		/// </summary>
		internal void ClearAssignments(IDbConnection connection, int panelId, int id)
		{
			using (IDbCommand command = connection.CreateCommand())
			{
				command.CommandText = "DELETE FROM READER_SLOTS WHERE PANEL_ID = @panelId AND ID = @id";
				command.AddParameter("@panelId", DbType.Int32).Value = panelId;
				command.AddParameter("@id", DbType.Int32).Value = id;
				command.ExecuteNonQuery();
			}
		}
	}

	/// <summary>Picks the mode of a reader.</summary>
	internal sealed class ReaderModeEditor : SelectorEditorBase
	{
	}
}
