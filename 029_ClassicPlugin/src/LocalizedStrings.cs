[System.Diagnostics.DebuggerNonUserCodeAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
internal sealed class LocalizedStrings
{

    private static System.Resources.ResourceManager resourceManager;

    private static System.Globalization.CultureInfo resourceCulture;

    internal LocalizedStrings()
    {
    }

    internal static System.Resources.ResourceManager GetResourceManager()
    {
        if (resourceManager == null)
        {
            resourceManager = new System.Resources.ResourceManager(StringLookup.kt(2076193546), typeof(LocalizedStrings).Assembly);
        }
        return resourceManager;
    }

    internal static System.Globalization.CultureInfo GetCulture()
    {
        return resourceCulture;
    }

    internal static void SetCulture(System.Globalization.CultureInfo culture)
    {
        resourceCulture = culture;
    }

    internal static string GetStringResource01()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076193565), resourceCulture);
    }

    internal static string GetStringResource02()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076193591), resourceCulture);
    }

    internal static string GetStringResource03()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076193616), resourceCulture);
    }

    internal static string GetStringResource04()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076193635), resourceCulture);
    }

    internal static string GetStringResource05()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076193413), resourceCulture);
    }

    internal static System.Drawing.Bitmap GetBitmapResource01()
    {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(StringLookup.kt(2076193439), resourceCulture)));
    }

    internal static string GetStringResource06()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076193453), resourceCulture);
    }

    internal static string GetStringResource07()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076193480), resourceCulture);
    }

    internal static string GetStringResource08()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076193511), resourceCulture);
    }

    internal static string GetStringResource09()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076193528), resourceCulture);
    }

    internal static string GetStringResource10()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076193311), resourceCulture);
    }

    internal static string GetStringResource11()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076193325), resourceCulture);
    }

    internal static System.Drawing.Bitmap GetBitmapResource02()
    {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(StringLookup.kt(2076193343), resourceCulture)));
    }

    internal static string GetStringResource12()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076193353), resourceCulture);
    }

    internal static System.Drawing.Bitmap GetBitmapResource03()
    {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(StringLookup.kt(2076193383), resourceCulture)));
    }

    internal static string GetStringResource13()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076193407), resourceCulture);
    }

    internal static string GetStringResource14()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076194195), resourceCulture);
    }

    internal static string GetStringResource15()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076194231), resourceCulture);
    }

    internal static string GetStringResource16()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076194260), resourceCulture);
    }

    internal static string GetStringResource17()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076194286), resourceCulture);
    }

    internal static string GetStringResource18()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076194054), resourceCulture);
    }

    internal static string GetStringResource19()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076194086), resourceCulture);
    }

    internal static string GetStringResource20()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076194105), resourceCulture);
    }

    internal static string GetStringResource21()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076194142), resourceCulture);
    }

    internal static string GetStringResource22()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076194168), resourceCulture);
    }

    internal static string GetStringResource23()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076193943), resourceCulture);
    }

    internal static string GetStringResource24()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076193963), resourceCulture);
    }

    internal static string GetStringResource25()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076193987), resourceCulture);
    }

    internal static string GetStringResource26()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076194016), resourceCulture);
    }

    internal static string GetStringResource27()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076194040), resourceCulture);
    }

    internal static System.Drawing.Bitmap GetBitmapResource04()
    {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(StringLookup.kt(2076193807), resourceCulture)));
    }

    internal static string GetStringResource28()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076193238), resourceCulture);
    }

    internal static string GetStringResource29()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076193828), resourceCulture);
    }

    internal static string GetStringResource30()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076193842), resourceCulture);
    }

    internal static string GetStringResource31()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076193867), resourceCulture);
    }

    internal static string GetStringResource32()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076193896), resourceCulture);
    }

    internal static System.Drawing.Bitmap GetBitmapResource05()
    {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(StringLookup.kt(2076194701), resourceCulture)));
    }

    internal static string GetStringResource33()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076194718), resourceCulture);
    }

    internal static string GetStringResource34()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076194740), resourceCulture);
    }

    internal static string GetStringResource35()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076194765), resourceCulture);
    }

    internal static System.Drawing.Bitmap GetBitmapResource06()
    {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(StringLookup.kt(2076194779), resourceCulture)));
    }

    internal static System.Drawing.Bitmap GetBitmapResource07()
    {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(StringLookup.kt(2076194801), resourceCulture)));
    }

    internal static string GetStringResource36()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076194572), resourceCulture);
    }

    internal static string GetStringResource37()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076194595), resourceCulture);
    }

    internal static string GetStringResource38()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076194637), resourceCulture);
    }

    internal static System.Drawing.Bitmap GetBitmapResource08()
    {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(StringLookup.kt(2076194668), resourceCulture)));
    }

    internal static System.Drawing.Bitmap GetBitmapResource09()
    {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(StringLookup.kt(2076194682), resourceCulture)));
    }

    internal static string GetStringResource39()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076194441), resourceCulture);
    }

    internal static string GetStringResource40()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076194467), resourceCulture);
    }

    internal static string GetStringResource41()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076194498), resourceCulture);
    }

    internal static string GetStringResource42()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076194531), resourceCulture);
    }

    internal static string GetStringResource43()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076194325), resourceCulture);
    }

    internal static string GetStringResource44()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076194344), resourceCulture);
    }

    internal static string GetStringResource45()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076194386), resourceCulture);
    }

    internal static string GetStringResource46()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076194427), resourceCulture);
    }

    internal static string GetStringResource47()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076191121), resourceCulture);
    }

    internal static string GetStringResource48()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076191156), resourceCulture);
    }

    internal static string GetStringResource49()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076191178), resourceCulture);
    }

    internal static string GetStringResource50()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076191211), resourceCulture);
    }

    internal static string GetStringResource51()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076190991), resourceCulture);
    }

    internal static System.Drawing.Bitmap GetBitmapResource10()
    {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(StringLookup.kt(2076191021), resourceCulture)));
    }

    internal static string GetStringResource52()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076191044), resourceCulture);
    }

    internal static string GetStringResource53()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076191071), resourceCulture);
    }

    internal static string GetStringResource54()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076191090), resourceCulture);
    }

    internal static string GetStringResource55()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076190848), resourceCulture);
    }

    internal static string GetStringResource56()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076190880), resourceCulture);
    }

    internal static string GetStringResource57()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076190899), resourceCulture);
    }

    internal static string GetStringResource58()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076190926), resourceCulture);
    }

    internal static string GetStringResource59()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076190944), resourceCulture);
    }

    internal static string GetStringResource60()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076190725), resourceCulture);
    }

    internal static string GetStringResource61()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076190767), resourceCulture);
    }

    internal static string GetStringResource62()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076190804), resourceCulture);
    }

    internal static string GetStringResource63()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076190824), resourceCulture);
    }

    internal static string GetStringResource64()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076191631), resourceCulture);
    }

    internal static System.Drawing.Bitmap GetBitmapResource11()
    {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(StringLookup.kt(2076191647), resourceCulture)));
    }

    internal static System.Drawing.Bitmap GetBitmapResource12()
    {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(StringLookup.kt(2076191659), resourceCulture)));
    }

    internal static string GetStringResource65()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076191684), resourceCulture);
    }

    internal static System.Drawing.Bitmap GetBitmapResource13()
    {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(StringLookup.kt(2076191708), resourceCulture)));
    }

    internal static string GetStringResource66()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076191732), resourceCulture);
    }

    internal static string GetStringResource67()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076191500), resourceCulture);
    }

    internal static string GetStringResource68()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076191513), resourceCulture);
    }

    internal static string GetStringResource69()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076191537), resourceCulture);
    }

    internal static string GetStringResource70()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076191566), resourceCulture);
    }

    internal static string GetStringResource71()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076191587), resourceCulture);
    }

    internal static string GetStringResource72()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076191363), resourceCulture);
    }

    internal static System.Drawing.Bitmap GetBitmapResource14()
    {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(StringLookup.kt(2076191392), resourceCulture)));
    }

    internal static string GetStringResource73()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076191420), resourceCulture);
    }

    internal static System.Drawing.Bitmap GetBitmapResource15()
    {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(StringLookup.kt(2076191434), resourceCulture)));
    }

    internal static string GetStringResource74()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076191456), resourceCulture);
    }

    internal static string GetStringResource75()
    {
        return GetResourceManager().GetString(StringLookup.kt(2076191486), resourceCulture);
    }
}
