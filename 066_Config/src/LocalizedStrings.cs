using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
[DebuggerNonUserCode]
internal sealed class LocalizedStrings
{
    private static ResourceManager resourceMan;
    private static CultureInfo resourceCulture;

    internal LocalizedStrings()
    {
    }

    internal static ResourceManager GetResourceManager()
    {
        if(resourceMan == null)
            resourceMan = new ResourceManager(StringResolver.Resolve(-3140099), typeof(LocalizedStrings).Assembly);
        return resourceMan;
    }

    internal static CultureInfo GetCulture()
    {
        return resourceCulture;
    }

    internal static void SetCulture(CultureInfo culture)
    {
        resourceCulture = culture;
    }

    internal static String StringResource01()
    {
        return GetResourceManager().GetString(StringResolver.Resolve(-3140110), resourceCulture);
    }

    internal static String StringResource02()
    {
        return GetResourceManager().GetString(StringResolver.Resolve(-3140143), resourceCulture);
    }

    internal static Bitmap ImageResource01()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.Resolve(-3140290), resourceCulture);
    }

    internal static Bitmap ImageResource02()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.Resolve(-3140317), resourceCulture);
    }

    internal static String StringResource03()
    {
        return GetResourceManager().GetString(StringResolver.Resolve(-3140342), resourceCulture);
    }

    internal static String StringResource04()
    {
        return GetResourceManager().GetString(StringResolver.Resolve(-3140240), resourceCulture);
    }

    internal static String StringResource05()
    {
        return GetResourceManager().GetString(StringResolver.Resolve(-3140269), resourceCulture);
    }

    internal static String StringResource06()
    {
        return GetResourceManager().GetString(StringResolver.Resolve(-3140425), resourceCulture);
    }

    internal static String StringResource07()
    {
        return GetResourceManager().GetString(StringResolver.Resolve(-3140455), resourceCulture);
    }

    internal static String StringResource08()
    {
        return GetResourceManager().GetString(StringResolver.Resolve(-3140358), resourceCulture);
    }

    internal static String StringResource09()
    {
        return GetResourceManager().GetString(StringResolver.Resolve(-3140386), resourceCulture);
    }

    internal static String StringResource10()
    {
        return GetResourceManager().GetString(StringResolver.Resolve(-3140547), resourceCulture);
    }

    internal static String StringResource11()
    {
        return GetResourceManager().GetString(StringResolver.Resolve(-3140576), resourceCulture);
    }

    internal static String StringResource12()
    {
        return GetResourceManager().GetString(StringResolver.Resolve(-3140606), resourceCulture);
    }

    internal static String StringResource13()
    {
        return GetResourceManager().GetString(StringResolver.Resolve(-3140508), resourceCulture);
    }

    internal static String StringResource14()
    {
        return GetResourceManager().GetString(StringResolver.Resolve(-3140539), resourceCulture);
    }

    internal static String StringResource15()
    {
        return GetResourceManager().GetString(StringResolver.Resolve(-3139676), resourceCulture);
    }

    internal static String StringResource16()
    {
        return GetResourceManager().GetString(StringResolver.Resolve(-3139707), resourceCulture);
    }

    internal static String StringResource17()
    {
        return GetResourceManager().GetString(StringResolver.Resolve(-3139608), resourceCulture);
    }

    internal static String StringResource18()
    {
        return GetResourceManager().GetString(StringResolver.Resolve(-3139635), resourceCulture);
    }

    internal static String StringResource19()
    {
        return GetResourceManager().GetString(StringResolver.Resolve(-3139787), resourceCulture);
    }

    internal static String StringResource20()
    {
        return GetResourceManager().GetString(StringResolver.Resolve(-3139807), resourceCulture);
    }

    internal static String StringResource21()
    {
        return GetResourceManager().GetString(StringResolver.Resolve(-3139834), resourceCulture);
    }

    internal static String StringResource22()
    {
        return GetResourceManager().GetString(StringResolver.Resolve(-3139730), resourceCulture);
    }

    internal static String StringResource23()
    {
        return GetResourceManager().GetString(StringResolver.Resolve(-3139757), resourceCulture);
    }

    internal static String StringResource24()
    {
        return GetResourceManager().GetString(StringResolver.Resolve(-3139906), resourceCulture);
    }

    internal static String StringResource25()
    {
        return GetResourceManager().GetString(StringResolver.Resolve(-3139927), resourceCulture);
    }

    internal static Bitmap ImageResource03()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.Resolve(-3139939), resourceCulture);
    }

    internal static Bitmap ImageResource04()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.Resolve(-3139855), resourceCulture);
    }

    internal static String StringResource26()
    {
        return GetResourceManager().GetString(StringResolver.Resolve(-3139894), resourceCulture);
    }

    internal static String StringResource27()
    {
        return GetResourceManager().GetString(StringResolver.Resolve(-3140039), resourceCulture);
    }

    internal static String StringResource28()
    {
        return GetResourceManager().GetString(StringResolver.Resolve(-3140059), resourceCulture);
    }

    internal static String StringResource29()
    {
        return GetResourceManager().GetString(StringResolver.Resolve(-3140077), resourceCulture);
    }

    internal static String StringResource30()
    {
        return GetResourceManager().GetString(StringResolver.Resolve(-3140096), resourceCulture);
    }

    internal static String StringResource31()
    {
        return GetResourceManager().GetString(StringResolver.Resolve(-3139986), resourceCulture);
    }

    internal static String StringResource32()
    {
        return GetResourceManager().GetString(StringResolver.Resolve(-3140005), resourceCulture);
    }

    internal static Bitmap ImageResource05()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.Resolve(-3140023), resourceCulture);
    }

    internal static Bitmap ImageResource06()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.Resolve(-3141198), resourceCulture);
    }

    internal static String StringResource33()
    {
        return GetResourceManager().GetString(StringResolver.Resolve(-3141224), resourceCulture);
    }

    internal static String StringResource34()
    {
        return GetResourceManager().GetString(StringResolver.Resolve(-3141243), resourceCulture);
    }
}
