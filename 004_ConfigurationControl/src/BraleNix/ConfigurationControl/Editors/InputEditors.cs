// Written: the input (zone) editors of AtsDeviceConfigurator's editor map; ZoneNumberEditor.IsAvailable is called when a door is added.

/// <summary>
/// Editors of an input's settings.
/// </summary>
internal static class InputEditors
{
	/// <summary>Picks the zone number of a record; a number another device of the panel holds as input user is taken.</summary>
	internal sealed class ZoneNumberEditor : NumberSelectorEditorBase
	{
		protected override string TakenCountQuery =>
			"SELECT COUNT(*) FROM InputUser WHERE PANEL_NO = @panelId AND InUSR_NO = @number AND PD_NO <> @id";
	}

	/// <summary>Checks zones.</summary>
	internal sealed class ZoneListEditor : CheckedListEditorBase
	{
	}

	/// <summary>Picks the group of a zone.</summary>
	internal sealed class ZoneGroupEditor : SelectorEditorBase
	{
	}

	/// <summary>Picks the type of a zone.</summary>
	internal sealed class ZoneTypeEditor : SelectorEditorBase
	{
	}

	/// <summary>Checks the areas of a zone.</summary>
	internal sealed class ZoneAreaEditor : CheckedListEditorBase
	{
	}

	/// <summary>Picks the mode of a zone.</summary>
	internal sealed class ZoneModeEditor : SelectorEditorBase
	{
	}

	/// <summary>Checks the flags of a zone.</summary>
	internal sealed class ZoneFlagsEditor : BitMaskEditorBase
	{
	}
}
