using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
[DebuggerNonUserCode]
internal sealed class LocalizedStrings {
    private static ResourceManager resourceManager;
    private static CultureInfo culture;
    internal LocalizedStrings() {
    }
    internal static ResourceManager ResourceManagerInstance() {
        if (ReferenceEquals(resourceManager, null))
            resourceManager = new ResourceManager(StringDecoder.LookupString(631895032), typeof(LocalizedStrings).Assembly);
        return resourceManager;
    }
    internal static CultureInfo GetCulture() {
        return culture;
    }
    internal static void SetCulture(CultureInfo value) {
        culture = value;
    }
    internal static string GetFirstText() {
        return ResourceManagerInstance().GetString(StringDecoder.LookupString(631895021), culture);
    }
    internal static string GetSecondText() {
        return ResourceManagerInstance().GetString(StringDecoder.LookupString(631894981), culture);
    }
    internal static string GetThirdText() {
        return ResourceManagerInstance().GetString(StringDecoder.LookupString(631894576), culture);
    }
    internal static string GetFourthText() {
        return ResourceManagerInstance().GetString(StringDecoder.LookupString(631894569), culture);
    }
}
