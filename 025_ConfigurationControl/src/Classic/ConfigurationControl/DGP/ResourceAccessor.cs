using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;

namespace Classic.ConfigurationControl.DGP;

/// <summary>
///   A strongly-typed resource class, for looking up localized strings, etc.
/// </summary>
[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
[DebuggerNonUserCode()]
internal class ResourceAccessor
{
    /// <summary>
    /// The resource manager.
    /// </summary>
    private static ResourceManager resourceMan;

    /// <summary>
    /// The resource culture.
    /// </summary>
    private static CultureInfo resourceCulture;

    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="ResourceAccessor"/> class.
    /// </summary>
    internal ResourceAccessor()
    {
    }

    /// <summary>
    /// Returns the cached ResourceManager instance used by this class.
    /// </summary>
    /// <returns>The resource manager.</returns>
    internal static ResourceManager GetResourceManager()
    {
        if (object.ReferenceEquals(resourceMan, null))
        {
            ResourceManager temp =
                new ResourceManager(
                    "Classic.ConfigurationControl.DGP.ModuleResources",
                    typeof(ResourceAccessor).Assembly);

            resourceMan = temp;
        }

        return resourceMan;
    }

    /// <summary>
    /// Gets the culture used for resource lookups.
    /// </summary>
    /// <returns>The culture.</returns>
    internal static CultureInfo GetCulture()
    {
        return resourceCulture;
    }

    /// <summary>
    /// Overrides the current thread's CurrentUICulture
    /// property for all resource lookups using this strongly
    /// typed resource class.
    /// </summary>
    /// <param name="value">The culture.</param>
    internal static void SetCulture(CultureInfo value)
    {
        resourceCulture = value;
    }

    /// <summary>
    /// Looks up a localized resource of type System.Drawing.Bitmap.
    /// </summary>
    /// <returns>The bitmap.</returns>
    internal static Bitmap GetPrimaryBitmap()
    {
        object obj = GetResourceManager().GetObject(
            StringTable.ni(-593012975),
            resourceCulture);

        return ((Bitmap)(obj));
    }

    /// <summary>
    /// Looks up a localized resource of type System.Drawing.Bitmap.
    /// </summary>
    /// <returns>The bitmap.</returns>
    internal static Bitmap GetSecondaryBitmap()
    {
        object obj = GetResourceManager().GetObject(
            StringTable.ni(-593012977),
            resourceCulture);

        return ((Bitmap)(obj));
    }

    /// <summary>
    /// Looks up a localized string.
    /// </summary>
    /// <returns>The string.</returns>
    internal static string GetPrimaryString()
    {
        return GetResourceManager().GetString(
            StringTable.ni(-593012866),
            resourceCulture);
    }

    /// <summary>
    /// Looks up a localized string.
    /// </summary>
    /// <returns>The string.</returns>
    internal static string GetSecondaryString()
    {
        return GetResourceManager().GetString(
            StringTable.ni(-593012889),
            resourceCulture);
    }

    /// <summary>
    /// Looks up a localized string.
    /// </summary>
    /// <returns>The string.</returns>
    internal static string GetTertiaryString()
    {
        return GetResourceManager().GetString(
            StringTable.ni(-593012914),
            resourceCulture);
    }

    /// <summary>
    /// Looks up a localized string.
    /// </summary>
    /// <returns>The string.</returns>
    internal static string GetQuaternaryString()
    {
        return GetResourceManager().GetString(
            StringTable.ni(-593013591),
            resourceCulture);
    }

    /// <summary>
    /// Looks up a localized resource of type System.Drawing.Bitmap.
    /// </summary>
    /// <returns>The bitmap.</returns>
    internal static Bitmap GetTertiaryBitmap()
    {
        object obj = GetResourceManager().GetObject(
            StringTable.ni(-593013616),
            resourceCulture);

        return ((Bitmap)(obj));
    }

    /// <summary>
    /// Looks up a localized string.
    /// </summary>
    /// <returns>The string.</returns>
    internal static string GetQuinaryString()
    {
        return GetResourceManager().GetString(
            StringTable.ni(-593013512),
            resourceCulture);
    }

    /// <summary>
    /// Looks up a localized resource of type System.Drawing.Bitmap.
    /// </summary>
    /// <returns>The bitmap.</returns>
    internal static Bitmap GetQuaternaryBitmap()
    {
        object obj = GetResourceManager().GetObject(
            StringTable.ni(-593013522),
            resourceCulture);

        return ((Bitmap)(obj));
    }

    /// <summary>
    /// Looks up a localized resource of type System.Drawing.Bitmap.
    /// </summary>
    /// <returns>The bitmap.</returns>
    internal static Bitmap GetQuinaryBitmap()
    {
        object obj = GetResourceManager().GetObject(
            StringTable.ni(-593013546),
            resourceCulture);

        return ((Bitmap)(obj));
    }

    /// <summary>
    /// Looks up a localized resource of type System.Drawing.Bitmap.
    /// </summary>
    /// <returns>The bitmap.</returns>
    internal static Bitmap GetSenaryBitmap()
    {
        object obj = GetResourceManager().GetObject(
            StringTable.ni(-593013564),
            resourceCulture);

        return ((Bitmap)(obj));
    }

    /// <summary>
    /// Looks up a localized resource of type System.Drawing.Bitmap.
    /// </summary>
    /// <returns>The bitmap.</returns>
    internal static Bitmap GetSeptenaryBitmap()
    {
        object obj = GetResourceManager().GetObject(
            StringTable.ni(-593021349),
            resourceCulture);

        return ((Bitmap)(obj));
    }
}
