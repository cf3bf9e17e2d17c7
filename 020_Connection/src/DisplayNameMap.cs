/*
 * Supplies a fixed map from panel configuration profile identifiers to display names through the
 * PropertyMap override, plus fixed identifiers for the other overridden PanelCommandBase
 * properties. Several identifiers share one display name, for example both v2 modes of each model.
 * Every instance returns the same static dictionary.
 */
using SYTELOR.Config;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
internal sealed class DisplayNameMap : PanelCommandBase
{
	private static readonly Dictionary<string, string> profileNames = new Dictionary<string, string>
	{
		{ "panel-60x2_mode-device", "Panel 6000-2" },
		{ "PanelConfigurationByWCD", "Panel 6000-2" },
		{ "panel-60x3_mode-device", "Panel 6000-3" },
		{ "panel-60x2-v2_mode-remote_client", "Panel 6000-2 v2" },
		{ "panel-60x2-v2_mode-server", "Panel 6000-2 v2" },
		{ "panel-60x3-v2_mode-remote_client", "Panel 6000-3 v2" },
		{ "panel-60x3-v2_mode-server", "Panel 6000-3 v2" },
		{ "PanelConfigurationByAS-60x3_mode-remote_client", "Panel 6000-3 v2" },
		{ "PanelConfigurationByAS-60x3_mode-server", "Panel 6000-3 v2" },
		{ "DualPath-60x3_mode-device", "DualPath 6000-3" },
		{ "PanelConfigurationByWCD-DP", "DualPath 6000-3" }
	};

	[SpecialName]
	internal override Dictionary<string, string> PropertyMap
	{
		get { return profileNames; }
	}

	[SpecialName]
	internal override string GetResultCodeProperty
	{
		// This key is present in the map, where it resolves to "Panel 6000-2".
		get { return "PanelConfigurationByWCD"; }
	}

	[SpecialName]
	internal override string MsgID
	{
		get { return "panel-60x2_mode-device"; }
	}

	[SpecialName]
	internal override string GetDisplayName
	{
		// Unlike the other overrides, this text comes from Messages rather than from the map.
		get { return Messages.GetDefaultProfileDescription(); }
	}

	[SpecialName]
	internal override string GetCommandIdProperty
	{
		get { return "panel-60x2-v2_mode-server"; }
	}

	public DisplayNameMap()
	{
	}
}
