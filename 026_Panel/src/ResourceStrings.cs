/*
 * Static holder of text accessors: each returns the string StringResolver gives for one fixed id,
 * and GetEnumName returns an enum value's ToString.
 */
using System;

internal sealed class ResourceStrings {
	/// <summary>
	/// Private constructor, so the class is used only through its static members.
	/// </summary>
	private ResourceStrings() {
	}
	/// <summary>
	/// Enum.ToString gives the member name, the number for an undefined value, and comma-separated
	/// names for a combination in a Flags enum.
	/// </summary>
	internal static string GetEnumName(Enum value) {
		return value.ToString();
	}
	/// <summary>
	/// Resolved again on each call; nothing is cached here.
	/// </summary>
	internal static string GetResourceText1() {
		return StringResolver.ResolveString(-296948156);
	}
	internal static string GetResourceText2() {
		return StringResolver.ResolveString(-296948151);
	}
	internal static string GetResourceText3() {
		return StringResolver.ResolveString(-296947523);
	}
	internal static string GetResourceText4() {
		return StringResolver.ResolveString(-296947405);
	}
	internal static string GetResourceText5() {
		return StringResolver.ResolveString(-296947370);
	}
	internal static string GetResourceText6() {
		return StringResolver.ResolveString(-296947989);
	}
	internal static string GetResourceText7() {
		return StringResolver.ResolveString(-296946040);
	}
	internal static string GetResourceText8() {
		return StringResolver.ResolveString(-296946569);
	}
	internal static string GetResourceText9() {
		return StringResolver.ResolveString(-296946532);
	}
	internal static string GetResourceText10() {
		return StringResolver.ResolveString(-296946523);
	}
	internal static string GetResourceText11() {
		return StringResolver.ResolveString(-296946495);
	}
	internal static string GetResourceText12() {
		return StringResolver.ResolveString(-296947071);
	}
	internal static string GetResourceText13() {
		return StringResolver.ResolveString(-296947139);
	}
	internal static string GetResourceText14() {
		return StringResolver.ResolveString(-296947162);
	}
	internal static string GetResourceText15() {
		return StringResolver.ResolveString(-296947393);
	}
	internal static string GetResourceText16() {
		return StringResolver.ResolveString(-296947364);
	}
	internal static string GetResourceText17() {
		return StringResolver.ResolveString(-296947449);
	}
	/// <summary>
	/// Shares its number with GetLocalizedText18 but resolves a different id, so the two series are
	/// not interchangeable.
	/// </summary>
	internal static string GetResourceText18() {
		return StringResolver.ResolveString(-296948066);
	}
	internal static string GetResourceText19() {
		return StringResolver.ResolveString(-296948009);
	}
	internal static string GetResourceText20() {
		return StringResolver.ResolveString(-296948042);
	}
	internal static string GetResourceText21() {
		return StringResolver.ResolveString(-296947285);
	}
	internal static string GetResourceText22() {
		return StringResolver.ResolveString(-296947254);
	}
	/// <summary>
	/// The localized series starts at 18; GetLocalizedText18 is the display name of
	/// InputChannelDefinition.
	/// </summary>
	internal static string GetLocalizedText18() {
		return StringResolver.ResolveString(-296946147);
	}
	internal static string GetLocalizedText19() {
		return StringResolver.ResolveString(-296946154);
	}
	internal static string GetLocalizedText20() {
		return StringResolver.ResolveString(-296946225);
	}
	internal static string GetLocalizedText21() {
		return StringResolver.ResolveString(-296946276);
	}
	internal static string GetLocalizedText22() {
		return StringResolver.ResolveString(-296946231);
	}
	/// <summary>
	/// Display name used by AlarmDefinition.
	/// </summary>
	internal static string GetLocalizedText23() {
		return StringResolver.ResolveString(-296947067);
	}
	internal static string GetLocalizedText24() {
		return StringResolver.ResolveString(-296949960);
	}
	internal static string GetLocalizedText25() {
		return StringResolver.ResolveString(-296949634);
	}
	internal static string GetLocalizedText26() {
		return StringResolver.ResolveString(-296949509);
	}
	internal static string GetLocalizedText27() {
		return StringResolver.ResolveString(-296949488);
	}
	internal static string GetLocalizedText28() {
		return StringResolver.ResolveString(-296949451);
	}
	internal static string GetLocalizedText29() {
		return StringResolver.ResolveString(-296949442);
	}
	internal static string GetLocalizedText30() {
		return StringResolver.ResolveString(-296949414);
	}
	internal static string GetLocalizedText31() {
		return StringResolver.ResolveString(-296948785);
	}
	internal static string GetLocalizedText32() {
		return StringResolver.ResolveString(-296949354);
	}
	internal static string GetLocalizedText33() {
		return StringResolver.ResolveString(-296949341);
	}
	internal static string GetLocalizedText34() {
		return StringResolver.ResolveString(-296949230);
	}
	internal static string GetLocalizedText35() {
		return StringResolver.ResolveString(-296949237);
	}
	/// <summary>
	/// Display name used by OutputChannelDefinition.
	/// </summary>
	internal static string GetLocalizedText36() {
		return StringResolver.ResolveString(-296949308);
	}
	internal static string GetLocalizedText37() {
		return StringResolver.ResolveString(-296949025);
	}
	internal static string GetLocalizedText38() {
		return StringResolver.ResolveString(-296948993);
	}
	internal static string GetLocalizedText39() {
		return StringResolver.ResolveString(-296948910);
	}
	internal static string GetLocalizedText40() {
		return StringResolver.ResolveString(-296948917);
	}
	internal static string GetLocalizedText41() {
		return StringResolver.ResolveString(-296948980);
	}
	/// <summary>
	/// Its id lies outside the range its neighbours use, so ids here follow no numeric order; match
	/// each accessor to its id one by one.
	/// </summary>
	internal static string GetLocalizedText42() {
		return StringResolver.ResolveString(-296948075);
	}
	internal static string GetLocalizedText43() {
		return StringResolver.ResolveString(-296949150);
	}
	internal static string GetLocalizedText44() {
		return StringResolver.ResolveString(-296949137);
	}
	internal static string GetLocalizedText45() {
		return StringResolver.ResolveString(-296949032);
	}
	internal static string GetLocalizedText46() {
		return StringResolver.ResolveString(-296948825);
	}
	/// <summary>
	/// No accessor takes a parameter, so each new text needs its own method and id.
	/// </summary>
	internal static string GetLocalizedText47() {
		return StringResolver.ResolveString(-296948754);
	}
}
