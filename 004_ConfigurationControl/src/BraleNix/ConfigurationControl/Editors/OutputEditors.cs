// Written: the output editors of AtsDeviceConfigurator's editor map; the primary/secondary IsAvailable are called when a door is added.

/// <summary>
/// Editors of an output's settings.
/// </summary>
internal static class OutputEditors
{
	/// <summary>Picks the first output of a record; a number another device of the panel holds as output user is taken.</summary>
	internal sealed class PrimaryOutputEditor : NumberSelectorEditorBase
	{
		protected override string TakenCountQuery =>
			"SELECT COUNT(*) FROM OutputUser WHERE PANEL_NO = @panelId AND OutUSR_NO = @number AND PD_NO <> @id";
	}

	/// <summary>Picks the second output of a record; a number another device of the panel holds as output user is taken.</summary>
	internal sealed class SecondaryOutputEditor : NumberSelectorEditorBase
	{
		protected override string TakenCountQuery =>
			"SELECT COUNT(*) FROM OutputUser WHERE PANEL_NO = @panelId AND OutUSR_NO = @number AND PD_NO <> @id";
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
