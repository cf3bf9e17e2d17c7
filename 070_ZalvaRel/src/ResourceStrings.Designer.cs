[
    System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0"),
    System.Diagnostics.DebuggerNonUserCodeAttribute()
]
internal sealed class ResourceStrings {
    private static System.Resources.ResourceManager resourceManager;
    private static System.Globalization.CultureInfo culture;

    internal ResourceStrings() {
    }

    internal static System.Resources.ResourceManager GetResourceManager() {
        if (resourceManager == null) {
            resourceManager = new System.Resources.ResourceManager(StringTable.Get(-649241799), typeof(ResourceStrings).Assembly);
        }
        return resourceManager;
    }

    internal static System.Globalization.CultureInfo GetCulture() {
        return culture;
    }

    internal static void SetCulture(System.Globalization.CultureInfo value) {
        culture = value;
    }

    internal static string ResourceText01() {
        return GetResourceManager().GetString(StringTable.Get(-649241802), culture);
    }

    internal static string ResourceText02() {
        return GetResourceManager().GetString(StringTable.Get(-649241771), culture);
    }

    internal static string ResourceText03() {
        return GetResourceManager().GetString(StringTable.Get(-649241738), culture);
    }

    internal static string ResourceText04() {
        return GetResourceManager().GetString(StringTable.Get(-649241726), culture);
    }

    internal static string ResourceText05() {
        return GetResourceManager().GetString(StringTable.Get(-649241690), culture);
    }

    internal static string ResourceText06() {
        return GetResourceManager().GetString(StringTable.Get(-649241651), culture);
    }

    internal static string ResourceText07() {
        return GetResourceManager().GetString(StringTable.Get(-649241631), culture);
    }

    internal static string ResourceText08() {
        return GetResourceManager().GetString(StringTable.Get(-649255933), culture);
    }

    internal static string ResourceText09() {
        return GetResourceManager().GetString(StringTable.Get(-649255901), culture);
    }

    internal static string ResourceText10() {
        return GetResourceManager().GetString(StringTable.Get(-649255884), culture);
    }

    internal static string ResourceText11() {
        return GetResourceManager().GetString(StringTable.Get(-649255855), culture);
    }

    internal static string ResourceText12() {
        return GetResourceManager().GetString(StringTable.Get(-649255810), culture);
    }

    internal static string ResourceText13() {
        return GetResourceManager().GetString(StringTable.Get(-649255808), culture);
    }

    internal static string ResourceText14() {
        return GetResourceManager().GetString(StringTable.Get(-649255771), culture);
    }

    internal static string ResourceText15() {
        return GetResourceManager().GetString(StringTable.Get(-649255713), culture);
    }

    internal static string ResourceText16() {
        return GetResourceManager().GetString(StringTable.Get(-649255700), culture);
    }

    internal static string ResourceText17() {
        return GetResourceManager().GetString(StringTable.Get(-649255693), culture);
    }

    internal static string ResourceText18() {
        return GetResourceManager().GetString(StringTable.Get(-649255672), culture);
    }

    internal static string ResourceText19() {
        return GetResourceManager().GetString(StringTable.Get(-649255655), culture);
    }

    internal static string ResourceText20() {
        return GetResourceManager().GetString(StringTable.Get(-649255644), culture);
    }

    internal static string ResourceText21() {
        return GetResourceManager().GetString(StringTable.Get(-649255601), culture);
    }

    internal static string ResourceText22() {
        return GetResourceManager().GetString(StringTable.Get(-649255596), culture);
    }

    internal static string ResourceText23() {
        return GetResourceManager().GetString(StringTable.Get(-649255584), culture);
    }

    internal static string ResourceText24() {
        return GetResourceManager().GetString(StringTable.Get(-649255525), culture);
    }

    internal static string ResourceText25() {
        return GetResourceManager().GetString(StringTable.Get(-649255512), culture);
    }
}
