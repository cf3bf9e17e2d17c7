/// <summary>
///   A strongly-typed resource class, for looking up localized strings, etc.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
internal sealed class ResourceStrings {
    
    private static global::System.Resources.ResourceManager resourceMan;
    
    private static global::System.Globalization.CultureInfo resourceCulture;
    
    internal ResourceStrings() {
    }
    
    /// <summary>
    ///   Returns the cached ResourceManager instance used by this class.
    /// </summary>
    internal static global::System.Resources.ResourceManager GetResourceManager() {
        if (object.ReferenceEquals(resourceMan, null)) {
            string baseName = @"Ace.Resources";
            global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager(baseName, typeof(ResourceStrings).Assembly);
            resourceMan = temp;
        }
        return resourceMan;
    }
    
    /// <summary>
    ///   Gets the culture used for all resource lookups using this strongly typed resource class.
    /// </summary>
    internal static global::System.Globalization.CultureInfo GetCulture() {
        return resourceCulture;
    }
    
    /// <summary>
    ///   Overrides the current thread's CurrentUICulture property for all
    ///   resource lookups using this strongly typed resource class.
    /// </summary>
    internal static void SetCulture(global::System.Globalization.CultureInfo value) {
        resourceCulture = value;
    }
    
    internal static string GetFirstText() {
        return GetResourceManager().GetString(StringResolver.GetString(-202490356), resourceCulture);
    }

    internal static string GetSecondText() {
        return GetResourceManager().GetString(StringResolver.GetString(-202490347), resourceCulture);
    }

    internal static string GetThirdText() {
        return GetResourceManager().GetString(StringResolver.GetString(-202490119), resourceCulture);
    }

    internal static string GetFourthText() {
        return GetResourceManager().GetString(StringResolver.GetString(-202490151), resourceCulture);
    }

    internal static string GetFifthText() {
        return GetResourceManager().GetString(StringResolver.GetString(-202490203), resourceCulture);
    }
}
