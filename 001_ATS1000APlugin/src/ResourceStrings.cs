using System.Resources;
using System.Globalization;
using System.Reflection;
using System.Drawing;

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
internal sealed class ResourceStrings
{
    private static ResourceManager resourceManager;

    private static CultureInfo resourceCulture;

    internal ResourceStrings()
    {
    }

    internal static ResourceManager GetResourceManager()
    {
        if ((resourceManager == null))
        {
            ResourceManager temp = new ResourceManager(ResourceKeys.rb(1258782949), typeof(ResourceStrings).Assembly);
            resourceManager = temp;
        }
        return resourceManager;
    }

    internal static CultureInfo GetResourceCulture()
    {
        return resourceCulture;
    }

    internal static void SetResourceCulture(CultureInfo value)
    {
        resourceCulture = value;
    }

    internal static string GetResourceText1()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258782930), resourceCulture);
    }

    internal static string GetResourceText2()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258782897), resourceCulture);
    }

    internal static string GetResourceText3()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258782895), resourceCulture);
    }

    internal static string GetResourceText4()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258782853), resourceCulture);
    }

    internal static string GetResourceText5()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258783082), resourceCulture);
    }

    internal static Bitmap GetResourceImage6()
    {
        object obj = GetResourceManager().GetObject(ResourceKeys.rb(1258783055), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap GetResourceImage7()
    {
        object obj = GetResourceManager().GetObject(ResourceKeys.rb(1258783033), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static string GetPluginDisplayName()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258782994), resourceCulture);
    }

    internal static string GetResourceText9()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258782990), resourceCulture);
    }

    internal static string GetResourceText10()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258783197), resourceCulture);
    }

    internal static string GetResourceText11()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258783141), resourceCulture);
    }

    internal static string GetResourceText12()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258783117), resourceCulture);
    }

    internal static string GetResourceText13()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258786389), resourceCulture);
    }

    internal static string GetResourceText14()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258786381), resourceCulture);
    }

    internal static Bitmap GetResourceImage15()
    {
        object obj = GetResourceManager().GetObject(ResourceKeys.rb(1258786347), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static string GetResourceText16()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258786309), resourceCulture);
    }

    internal static Bitmap GetResourceImage17()
    {
        object obj = GetResourceManager().GetObject(ResourceKeys.rb(1258786531), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static string GetResourceText18()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258786523), resourceCulture);
    }

    internal static string GetResourceText19()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258786487), resourceCulture);
    }

    internal static string GetResourceText20()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258786451), resourceCulture);
    }

    internal static Bitmap GetResourceImage21()
    {
        object obj = GetResourceManager().GetObject(ResourceKeys.rb(1258786444), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static string GetResourceText22()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258786669), resourceCulture);
    }

    internal static string GetResourceText23()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258786638), resourceCulture);
    }

    internal static Bitmap GetResourceImage24()
    {
        object obj = GetResourceManager().GetObject(ResourceKeys.rb(1258786592), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static string GetResourceText25()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258786586), resourceCulture);
    }

    internal static string GetResourceText26()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258786572), resourceCulture);
    }

    internal static Bitmap GetResourceImage27()
    {
        object obj = GetResourceManager().GetObject(ResourceKeys.rb(1258786797), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static string GetResourceText28()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258786752), resourceCulture);
    }

    internal static string GetResourceText29()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258786720), resourceCulture);
    }

    internal static string GetResourceText30()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258786688), resourceCulture);
    }

    internal static string GetResourceText31()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258785891), resourceCulture);
    }

    internal static Bitmap GetResourceImage32()
    {
        object obj = GetResourceManager().GetObject(ResourceKeys.rb(1258785886), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static string GetResourceText33()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258785869), resourceCulture);
    }

    internal static string GetResourceText34()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258785831), resourceCulture);
    }

    internal static Bitmap GetResourceImage35()
    {
        object obj = GetResourceManager().GetObject(ResourceKeys.rb(1258785816), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static string GetResourceText36()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258786033), resourceCulture);
    }

    internal static Bitmap GetResourceImage37()
    {
        object obj = GetResourceManager().GetObject(ResourceKeys.rb(1258786022), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static string GetResourceText38()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258786011), resourceCulture);
    }

    internal static string GetResourceText39()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258785992), resourceCulture);
    }

    internal static string GetResourceText40()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258785964), resourceCulture);
    }

    internal static string GetResourceText41()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258786160), resourceCulture);
    }

    internal static string GetResourceText42()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258786141), resourceCulture);
    }

    internal static string GetResourceText43()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258786107), resourceCulture);
    }

    internal static string GetResourceText44()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258786066), resourceCulture);
    }

    internal static string GetResourceText45()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258786302), resourceCulture);
    }

    internal static string GetResourceText46()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258786271), resourceCulture);
    }

    internal static string GetResourceText47()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258786238), resourceCulture);
    }

    internal static string GetResourceText48()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258786205), resourceCulture);
    }

    internal static string GetResourceText49()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258785387), resourceCulture);
    }

    internal static string GetResourceText50()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258785344), resourceCulture);
    }

    internal static string GetResourceText51()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258785326), resourceCulture);
    }

    internal static string GetResourceText52()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258785294), resourceCulture);
    }

    internal static string GetResourceText53()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258785488), resourceCulture);
    }

    internal static string GetResourceText54()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258785463), resourceCulture);
    }

    internal static string GetResourceText55()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258785437), resourceCulture);
    }

    internal static string GetResourceText56()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258785660), resourceCulture);
    }

    internal static string GetResourceText57()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258785628), resourceCulture);
    }

    internal static string GetResourceText58()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258785579), resourceCulture);
    }

    internal static string GetResourceText59()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258785545), resourceCulture);
    }

    internal static string GetResourceText60()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258785775), resourceCulture);
    }

    internal static string GetResourceText61()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258785740), resourceCulture);
    }

    internal static string GetResourceText62()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258785705), resourceCulture);
    }

    internal static string GetResourceText63()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258785693), resourceCulture);
    }

    internal static string GetResourceText64()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258784891), resourceCulture);
    }

    internal static string GetResourceText65()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258784848), resourceCulture);
    }

    internal static string GetResourceText66()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258784818), resourceCulture);
    }

    internal static string GetResourceText67()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258784786), resourceCulture);
    }

    internal static string GetResourceText68()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258784780), resourceCulture);
    }

    internal static string GetResourceText69()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258784979), resourceCulture);
    }

    internal static string GetResourceText70()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258784944), resourceCulture);
    }

    internal static string GetResourceText71()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258784918), resourceCulture);
    }

    internal static string GetResourceText72()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258785142), resourceCulture);
    }

    internal static string GetResourceText73()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258785105), resourceCulture);
    }

    internal static string GetResourceText74()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258785081), resourceCulture);
    }

    internal static string GetResourceText75()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258785045), resourceCulture);
    }

    internal static string GetResourceText76()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258785273), resourceCulture);
    }

    internal static string GetResourceText77()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258785247), resourceCulture);
    }

    internal static string GetResourceText78()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258785204), resourceCulture);
    }

    internal static string GetResourceText79()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258785182), resourceCulture);
    }

    internal static string GetResourceText80()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258788474), resourceCulture);
    }

    internal static string GetResourceText81()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258788436), resourceCulture);
    }

    internal static string GetResourceText82()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258788426), resourceCulture);
    }

    internal static Bitmap GetResourceImage83()
    {
        object obj = GetResourceManager().GetObject(ResourceKeys.rb(1258788390), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static string GetResourceText84()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258788383), resourceCulture);
    }

    internal static string GetResourceText85()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258788596), resourceCulture);
    }

    internal static string GetResourceText86()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258788561), resourceCulture);
    }

    internal static string GetResourceText87()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258788554), resourceCulture);
    }

    internal static string GetResourceText88()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258788519), resourceCulture);
    }

    internal static string GetResourceText89()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258788505), resourceCulture);
    }

    internal static string GetResourceText90()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258788727), resourceCulture);
    }

    internal static Bitmap GetResourceImage91()
    {
        object obj = GetResourceManager().GetObject(ResourceKeys.rb(1258788701), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static string GetResourceText92()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258788669), resourceCulture);
    }

    internal static string GetResourceText93()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258788609), resourceCulture);
    }

    internal static string GetResourceText94()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258788837), resourceCulture);
    }

    internal static string GetResourceText95()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258788804), resourceCulture);
    }

    internal static Bitmap GetResourceImage96()
    {
        object obj = GetResourceManager().GetObject(ResourceKeys.rb(1258788754), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static string GetResourceText97()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258787960), resourceCulture);
    }

    internal static string GetResourceText98()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258787910), resourceCulture);
    }

    internal static Bitmap GetResourceImage99()
    {
        object obj = GetResourceManager().GetObject(ResourceKeys.rb(1258787881), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static string GetResourceText100()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258787852), resourceCulture);
    }

    internal static string GetResourceText101()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258788055), resourceCulture);
    }

    internal static string GetResourceText102()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258788045), resourceCulture);
    }

    internal static Bitmap GetResourceImage103()
    {
        object obj = GetResourceManager().GetObject(ResourceKeys.rb(1258788005), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static string GetResourceText104()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258787997), resourceCulture);
    }

    internal static string GetResourceText105()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258788213), resourceCulture);
    }

    internal static Bitmap GetResourceImage106()
    {
        object obj = GetResourceManager().GetObject(ResourceKeys.rb(1258788200), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static string GetResourceText107()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258788163), resourceCulture);
    }

    internal static string GetResourceText108()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258788150), resourceCulture);
    }

    internal static string GetResourceText109()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258788112), resourceCulture);
    }

    internal static string GetResourceText110()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258788339), resourceCulture);
    }

    internal static Bitmap GetResourceImage111()
    {
        object obj = GetResourceManager().GetObject(ResourceKeys.rb(1258788325), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static string GetResourceText112()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258788319), resourceCulture);
    }

    internal static string GetResourceText113()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258788273), resourceCulture);
    }

    internal static string GetResourceText114()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258788253), resourceCulture);
    }

    internal static string GetResourceText115()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258787455), resourceCulture);
    }

    internal static string GetResourceText116()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258787423), resourceCulture);
    }

    internal static string GetResourceText117()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258787386), resourceCulture);
    }

    internal static string GetResourceText118()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258787358), resourceCulture);
    }

    internal static string GetResourceText119()
    {
        return GetResourceManager().GetString(ResourceKeys.rb(1258787582), resourceCulture);
    }
}
