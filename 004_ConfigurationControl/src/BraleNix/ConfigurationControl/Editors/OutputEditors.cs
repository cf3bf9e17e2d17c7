// Written: the output editors of AtsDeviceConfigurator's editor map; the primary/secondary IsAvailable are called when a door is added.

/// <summary>
/// Editors of an output's settings.
/// </summary>
internal static class OutputEditors
{
	/// <summary>Picks the first output of a record; a number another record of the panel holds is taken.</summary>
	internal sealed class PrimaryOutputEditor : NumberSelectorEditorBase
	{
		protected override string TakenCountQuery =>
			"SELECT COUNT(*) FROM OUTPUT_NUMBERS WHERE PANEL_ID = @panelId AND OUTPUT_NUMBER = @number AND ID <> @id";
	}

	/// <summary>Picks the second output of a record; a number another record of the panel holds is taken.</summary>
	internal sealed class SecondaryOutputEditor : NumberSelectorEditorBase
	{
		protected override string TakenCountQuery =>
			"SELECT COUNT(*) FROM OUTPUT_NUMBERS WHERE PANEL_ID = @panelId AND OUTPUT_NUMBER = @number AND ID <> @id";
	}

	/// <summary>Checks outputs.</summary>
	internal sealed class OutputListEditor : CheckedListEditorBase
	{
	}

	/// <summary>Picks the group of an output.</summary>
	internal sealed class OutputGroupEditor : SelectorEditorBase
	{
	}
}
