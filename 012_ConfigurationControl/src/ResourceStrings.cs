/*
 * Gives typed access to localized strings and bitmaps embedded in the assembly's resources. One
 * ResourceManager is created lazily on first use. Every getter asks it for one named resource
 * using resourceCulture, which SetResourceCulture changes for all later lookups. The base name and
 * every resource name come from StringLookup rather than literals.
 */
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;

/// <summary>
///   A strongly-typed resource class, for looking up localized strings, etc.
/// </summary>
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
internal sealed class ResourceStrings {
    
    /// <summary>
    /// The cached manager is shared by all getters and stays null until GetResourceManager first
    /// runs.
    /// </summary>
    private static global::System.Resources.ResourceManager resourceMan;
    
    /// <summary>
    /// This is null by default, in which case ResourceManager resolves resources for the current
    /// thread's UI culture.
    /// </summary>
    private static global::System.Globalization.CultureInfo resourceCulture;
    
    internal ResourceStrings() {
    }
    
    /// <summary>
    ///   Returns the cached ResourceManager instance used by this class.
    /// </summary>
    internal static global::System.Resources.ResourceManager GetResourceManager() {
        // Creation happens on the first call, and later calls return the cached instance. If no
        // resources exist under the looked-up base name in this assembly, the first lookup throws
        // MissingManifestResourceException.
        if (object.ReferenceEquals(resourceMan, null)) {
            global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager(StringLookup.Lookup(653529070), typeof(ResourceStrings).Assembly);
            resourceMan = temp;
        }
        return resourceMan;
    }
    
    internal static global::System.Globalization.CultureInfo GetResourceCulture() {
        // Returns null unless SetResourceCulture has been called.
        return resourceCulture;
    }

    /// <summary>
    ///   Overrides the current thread's CurrentUICulture property for all
    ///   resource lookups using this strongly typed resource class.
    /// </summary>
    internal static void SetResourceCulture(global::System.Globalization.CultureInfo value) {
        // Affects only lookups made after this call, through every getter here; passing null goes
        // back to the current UI culture.
        resourceCulture = value;
    }

    /// <summary>
    ///   Looks up a localized resource of type System.Drawing.Bitmap.
    /// </summary>
    internal static System.Drawing.Bitmap GetImage1() {
        // GetObject returns null for an unknown name, and the cast then yields a null Bitmap. A
        // resource of another type makes the cast throw InvalidCastException.
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(StringLookup.Lookup(653561036), resourceCulture)));
    }

    internal static string GetText01() {
        // GetString returns null for an unknown name and throws InvalidOperationException if the
        // named resource is not a string.
        return GetResourceManager().GetString(StringLookup.Lookup(653529057), resourceCulture);
    }

    /// <summary>
    ///   Looks up a localized resource of type System.Drawing.Bitmap.
    /// </summary>
    internal static System.Drawing.Bitmap GetImage2() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(StringLookup.Lookup(653529034), resourceCulture)));
    }

    internal static string GetText02() {
        return GetResourceManager().GetString(StringLookup.Lookup(653529049), resourceCulture);
    }

    internal static string GetText03() {
        return GetResourceManager().GetString(StringLookup.Lookup(653528612), resourceCulture);
    }

    internal static string GetText04() {
        return GetResourceManager().GetString(StringLookup.Lookup(653528607), resourceCulture);
    }

    internal static string GetText05() {
        return GetResourceManager().GetString(StringLookup.Lookup(653528688), resourceCulture);
    }

    internal static string GetText06() {
        return GetResourceManager().GetString(StringLookup.Lookup(653528748), resourceCulture);
    }

    internal static string GetText07() {
        return GetResourceManager().GetString(StringLookup.Lookup(653528708), resourceCulture);
    }

    internal static string GetText08() {
        return GetResourceManager().GetString(StringLookup.Lookup(653528803), resourceCulture);
    }

    internal static string GetText09() {
        return GetResourceManager().GetString(StringLookup.Lookup(653528785), resourceCulture);
    }

    /// <summary>
    /// The text getters GetText01 to GetText29 differ only by the looked-up name. Each call repeats
    /// the lookup rather than caching the string, so a culture change takes effect on the next
    /// call.
    /// </summary>
    internal static string GetText10() {
        return GetResourceManager().GetString(StringLookup.Lookup(653528321), resourceCulture);
    }

    internal static string GetText11() {
        return GetResourceManager().GetString(StringLookup.Lookup(653528444), resourceCulture);
    }

    internal static string GetText12() {
        return GetResourceManager().GetString(StringLookup.Lookup(653528400), resourceCulture);
    }

    internal static string GetText13() {
        return GetResourceManager().GetString(StringLookup.Lookup(653528505), resourceCulture);
    }

    internal static string GetText14() {
        return GetResourceManager().GetString(StringLookup.Lookup(653528448), resourceCulture);
    }

    internal static string GetText15() {
        return GetResourceManager().GetString(StringLookup.Lookup(653528555), resourceCulture);
    }

    /// <summary>
    ///   Looks up a localized resource of type System.Drawing.Bitmap.
    /// </summary>
    internal static System.Drawing.Bitmap GetImage3() {
        // Like the other image getters, the result depends on resourceCulture at call time. It
        // falls back to the neutral resources when that culture has no entry of its own.
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(StringLookup.Lookup(653528562), resourceCulture)));
    }

    internal static string GetText16() {
        return GetResourceManager().GetString(StringLookup.Lookup(653528538), resourceCulture);
    }

    internal static string GetText17() {
        return GetResourceManager().GetString(StringLookup.Lookup(653528096), resourceCulture);
    }

    internal static string GetText18() {
        return GetResourceManager().GetString(StringLookup.Lookup(653528074), resourceCulture);
    }

    internal static string GetText19() {
        return GetResourceManager().GetString(StringLookup.Lookup(653528080), resourceCulture);
    }

    internal static string GetText20() {
        return GetResourceManager().GetString(StringLookup.Lookup(653528180), resourceCulture);
    }

    internal static string GetText21() {
        return GetResourceManager().GetString(StringLookup.Lookup(653528156), resourceCulture);
    }

    internal static string GetText22() {
        return GetResourceManager().GetString(StringLookup.Lookup(653528229), resourceCulture);
    }

    internal static string GetText23() {
        return GetResourceManager().GetString(StringLookup.Lookup(653528198), resourceCulture);
    }

    internal static string GetText24() {
        return GetResourceManager().GetString(StringLookup.Lookup(653528288), resourceCulture);
    }

    internal static string GetText25() {
        return GetResourceManager().GetString(StringLookup.Lookup(653528287), resourceCulture);
    }

    /// <summary>
    ///   Looks up a localized resource of type System.Drawing.Bitmap.
    /// </summary>
    internal static System.Drawing.Bitmap GetImage4() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(StringLookup.Lookup(653525798), resourceCulture)));
    }

    /// <summary>
    ///   Looks up a localized resource of type System.Drawing.Bitmap.
    /// </summary>
    internal static System.Drawing.Bitmap GetImage5() {
        // GetImage4 to GetImage6 follow the same null and cast rules as GetImage1.
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(StringLookup.Lookup(653561025), resourceCulture)));
    }

    /// <summary>
    ///   Looks up a localized resource of type System.Drawing.Bitmap.
    /// </summary>
    internal static System.Drawing.Bitmap GetImage6() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(StringLookup.Lookup(653558617), resourceCulture)));
    }

    /// <summary>
    /// GetText26 to GetText29 also return null for a missing name, so callers that display them
    /// must handle null.
    /// </summary>
    internal static string GetText26() {
        return GetResourceManager().GetString(StringLookup.Lookup(653525774), resourceCulture);
    }

    internal static string GetText27() {
        return GetResourceManager().GetString(StringLookup.Lookup(653525776), resourceCulture);
    }

    internal static string GetText28() {
        return GetResourceManager().GetString(StringLookup.Lookup(653525873), resourceCulture);
    }

    internal static string GetText29() {
        return GetResourceManager().GetString(StringLookup.Lookup(653525827), resourceCulture);
    }
    
}
