using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;

/// <summary>
///   A strongly-typed resource class, for looking up localized strings, etc.
/// </summary>
[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
[DebuggerNonUserCode]
internal sealed class LocalizedResources
{
	private static ResourceManager resourceMan;

	private static CultureInfo resourceCulture;

	internal LocalizedResources()
	{
	}

	/// <summary>
	///   Returns the cached ResourceManager instance used by this class.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	internal static ResourceManager GetResourceManager()
	{
		if (resourceMan == (ResourceManager)null)
		{
			resourceMan = new ResourceManager("EvteTix.CommandControl.Resources", typeof(LocalizedResources).Assembly);
		}
		return resourceMan;
	}

	/// <summary>
	///   Overrides the current thread's CurrentUICulture property for all
	///   resource lookups using this strongly typed resource class.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	internal static CultureInfo GetCulture()
	{
		return resourceCulture;
	}

	/// <summary>
	///   Overrides the current thread's CurrentUICulture property for all
	///   resource lookups using this strongly typed resource class.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	internal static void SetCulture(CultureInfo value)
	{
		resourceCulture = value;
	}

	internal static Bitmap GetBitmap01()
	{
		object obj = GetResourceManager().GetObject("111", resourceCulture);
		return (Bitmap)obj;
	}

	internal static string GetText001()
	{
		return GetResourceManager().GetString("115", resourceCulture);
	}

	internal static string GetText002()
	{
		return GetResourceManager().GetString("116", resourceCulture);
	}

	internal static string GetText003()
	{
		return GetResourceManager().GetString("117", resourceCulture);
	}

	internal static string GetText004()
	{
		return GetResourceManager().GetString("118", resourceCulture);
	}

	internal static string GetText005()
	{
		return GetResourceManager().GetString("119", resourceCulture);
	}

	internal static string GetText006()
	{
		return GetResourceManager().GetString("12", resourceCulture);
	}

	internal static string GetText007()
	{
		return GetResourceManager().GetString("120", resourceCulture);
	}

	internal static string GetText008()
	{
		return GetResourceManager().GetString("121", resourceCulture);
	}

	internal static string GetText009()
	{
		return GetResourceManager().GetString("122", resourceCulture);
	}

	internal static Bitmap GetBitmap02()
	{
		object obj = GetResourceManager().GetObject(StringResolver.GetString(1527019793), resourceCulture);
		return (Bitmap)obj;
	}

	internal static Bitmap GetBitmap03()
	{
		object obj = GetResourceManager().GetObject(StringResolver.GetString(1527019812), resourceCulture);
		return (Bitmap)obj;
	}

	internal static Bitmap GetBitmap04()
	{
		object obj = GetResourceManager().GetObject(StringResolver.GetString(1527021250), resourceCulture);
		return (Bitmap)obj;
	}

	internal static Bitmap GetBitmap05()
	{
		object obj = GetResourceManager().GetObject(StringResolver.GetString(1527021270), resourceCulture);
		return (Bitmap)obj;
	}

	internal static Bitmap GetBitmap06()
	{
		object obj = GetResourceManager().GetObject(StringResolver.GetString(1527021290), resourceCulture);
		return (Bitmap)obj;
	}

	internal static Bitmap GetBitmap07()
	{
		object obj = GetResourceManager().GetObject(StringResolver.GetString(1527021184), resourceCulture);
		return (Bitmap)obj;
	}

	internal static Bitmap GetBitmap08()
	{
		object obj = GetResourceManager().GetObject(StringResolver.GetString(1527021204), resourceCulture);
		return (Bitmap)obj;
	}

	internal static Bitmap GetBitmap09()
	{
		object obj = GetResourceManager().GetObject(StringResolver.GetString(1527021229), resourceCulture);
		return (Bitmap)obj;
	}

	internal static string GetText010()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527021120), resourceCulture);
	}

	internal static string GetText011()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527021157), resourceCulture);
	}

	internal static string GetText012()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527021064), resourceCulture);
	}

	internal static string GetText013()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527021103), resourceCulture);
	}

	internal static string GetText014()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527021521), resourceCulture);
	}

	internal static string GetText015()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527021553), resourceCulture);
	}

	internal static string GetText016()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527021461), resourceCulture);
	}

	internal static string GetText017()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527021486), resourceCulture);
	}

	internal static string GetText018()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527021394), resourceCulture);
	}

	internal static string GetText019()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527021425), resourceCulture);
	}

	internal static string GetText020()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527021320), resourceCulture);
	}

	internal static string GetText021()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527021338), resourceCulture);
	}

	internal static string GetText022()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527021360), resourceCulture);
	}

	internal static string GetText023()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527020737), resourceCulture);
	}

	internal static string GetText024()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527020756), resourceCulture);
	}

	internal static string GetText025()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527020782), resourceCulture);
	}

	internal static string GetText026()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527020796), resourceCulture);
	}

	internal static string GetText027()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527020684), resourceCulture);
	}

	internal static string GetText028()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527020701), resourceCulture);
	}

	internal static string GetText029()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527020717), resourceCulture);
	}

	internal static string GetText030()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527020613), resourceCulture);
	}

	internal static string GetText031()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527020633), resourceCulture);
	}

	internal static string GetText032()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527020657), resourceCulture);
	}

	internal static string GetText033()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527020550), resourceCulture);
	}

	internal static string GetText034()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527020575), resourceCulture);
	}

	internal static string GetText035()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527020588), resourceCulture);
	}

	internal static string GetText036()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527020607), resourceCulture);
	}

	internal static string GetText037()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527021016), resourceCulture);
	}

	internal static string GetText038()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527021044), resourceCulture);
	}

	internal static string GetText039()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527020935), resourceCulture);
	}

	internal static string GetText040()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527020959), resourceCulture);
	}

	internal static string GetText041()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527020982), resourceCulture);
	}

	internal static string GetText042()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527020877), resourceCulture);
	}

	internal static string GetText043()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527020900), resourceCulture);
	}

	internal static string GetText044()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527020923), resourceCulture);
	}

	internal static string GetText045()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527020814), resourceCulture);
	}

	internal static string GetText046()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527020830), resourceCulture);
	}

	internal static string GetText047()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527020848), resourceCulture);
	}

	internal static string GetText048()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527014091), resourceCulture);
	}

	internal static string GetText049()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527014115), resourceCulture);
	}

	internal static string GetText050()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527014137), resourceCulture);
	}

	internal static string GetText051()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527014031), resourceCulture);
	}

	internal static string GetText052()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527014057), resourceCulture);
	}

	internal static string GetText053()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527013953), resourceCulture);
	}

	internal static string GetText054()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527013981), resourceCulture);
	}

	internal static string GetText055()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527013998), resourceCulture);
	}

	internal static string GetText056()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527013897), resourceCulture);
	}

	internal static string GetText057()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527013923), resourceCulture);
	}

	internal static string GetText058()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527013938), resourceCulture);
	}

	internal static string GetText059()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527014342), resourceCulture);
	}

	internal static string GetText060()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527014368), resourceCulture);
	}

	internal static string GetText061()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527014397), resourceCulture);
	}

	internal static string GetText062()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527014291), resourceCulture);
	}

	internal static string GetText063()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527014325), resourceCulture);
	}

	internal static string GetText064()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527014220), resourceCulture);
	}

	internal static string GetText065()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527014239), resourceCulture);
	}

	internal static string GetText066()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527014260), resourceCulture);
	}

	internal static string GetText067()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527014157), resourceCulture);
	}

	internal static Bitmap GetBitmap10()
	{
		object obj = GetResourceManager().GetObject(StringResolver.GetString(1527014178), resourceCulture);
		return (Bitmap)obj;
	}

	internal static string GetText068()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527014200), resourceCulture);
	}

	internal static string GetText069()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527013581), resourceCulture);
	}

	internal static string GetText070()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527013604), resourceCulture);
	}

	internal static string GetText071()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527013507), resourceCulture);
	}

	internal static string GetText072()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527013532), resourceCulture);
	}

	internal static string GetText073()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527013557), resourceCulture);
	}

	internal static string GetText074()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527013461), resourceCulture);
	}

	internal static string GetText075()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527013492), resourceCulture);
	}

	internal static string GetText076()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527013392), resourceCulture);
	}

	internal static string GetText077()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527013426), resourceCulture);
	}

	internal static string GetText078()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527013843), resourceCulture);
	}

	internal static string GetText079()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527013881), resourceCulture);
	}

	internal static string GetText080()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527013782), resourceCulture);
	}

	internal static string GetText081()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527013806), resourceCulture);
	}

	internal static string GetText082()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527013702), resourceCulture);
	}

	internal static string GetText083()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527013733), resourceCulture);
	}

	internal static string GetText084()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527013754), resourceCulture);
	}

	internal static string GetText085()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527013653), resourceCulture);
	}

	internal static string GetText086()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527013668), resourceCulture);
	}

	internal static string GetText087()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527013686), resourceCulture);
	}

	internal static string GetText088()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527015114), resourceCulture);
	}

	internal static string GetText089()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527015141), resourceCulture);
	}

	internal static string GetText090()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527015048), resourceCulture);
	}

	internal static string GetText091()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527015080), resourceCulture);
	}

	internal static string GetText092()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527014991), resourceCulture);
	}

	internal static string GetText093()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527015038), resourceCulture);
	}

	internal static string GetText094()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527014958), resourceCulture);
	}

	internal static string GetText095()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527015381), resourceCulture);
	}

	internal static Icon GetIcon01()
	{
		object obj = GetResourceManager().GetObject(StringResolver.GetString(1527015401), resourceCulture);
		return (Icon)obj;
	}

	internal static Icon GetIcon02()
	{
		object obj = GetResourceManager().GetObject(StringResolver.GetString(1527015423), resourceCulture);
		return (Icon)obj;
	}

	internal static string GetText096()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527015313), resourceCulture);
	}

	internal static string GetText097()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527015338), resourceCulture);
	}

	internal static string GetText098()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527015241), resourceCulture);
	}

	internal static string GetText099()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527015274), resourceCulture);
	}

	internal static string GetText100()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527015185), resourceCulture);
	}

	internal static string GetText101()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527015200), resourceCulture);
	}

	internal static string GetText102()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527015219), resourceCulture);
	}

	internal static string GetText103()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527014594), resourceCulture);
	}

	internal static string GetText104()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527014610), resourceCulture);
	}

	internal static string GetText105()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527014647), resourceCulture);
	}

	internal static string GetText106()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527014553), resourceCulture);
	}

	internal static string GetText107()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527014588), resourceCulture);
	}

	internal static string GetText108()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527014509), resourceCulture);
	}

	internal static string GetText109()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527014417), resourceCulture);
	}

	internal static string GetText110()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527014440), resourceCulture);
	}

	internal static string GetText111()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527014851), resourceCulture);
	}

	internal static string GetText112()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527014872), resourceCulture);
	}

	internal static string GetText113()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527014897), resourceCulture);
	}

	internal static string GetText114()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527014797), resourceCulture);
	}

	internal static string GetText115()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527014825), resourceCulture);
	}

	internal static string GetText116()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527014737), resourceCulture);
	}

	internal static string GetText117()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527014779), resourceCulture);
	}

	internal static string GetText118()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527014668), resourceCulture);
	}

	internal static string GetText119()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527014695), resourceCulture);
	}

	internal static string GetText120()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527014718), resourceCulture);
	}

	internal static string GetText121()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527016151), resourceCulture);
	}

	internal static string GetText122()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527016176), resourceCulture);
	}

	internal static string GetText123()
	{
		return GetResourceManager().GetString(StringResolver.GetString(1527016077), resourceCulture);
	}
}
