using System.Drawing;
using System.Globalization;
using System.Resources;

/// <summary>
///   A strongly-typed resource class, for looking up localized strings, etc.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
internal sealed class ResourceStrings {
    
    private static ResourceManager resourceMan;
    
    private static CultureInfo resourceCulture;
    
    internal ResourceStrings() {
    }
    
    /// <summary>
    ///   Returns the cached ResourceManager instance used by this class.
    /// </summary>
    internal static ResourceManager GetResourceManager() {
        if (resourceMan == null) {
            resourceMan = new ResourceManager(StringDecoder.Decode(-721622105), typeof(ResourceStrings).Assembly);
        }
        return resourceMan;
    }
    
    /// <summary>
    ///   Returns the culture used for all resource lookups of this class.
    /// </summary>
    internal static CultureInfo GetCulture() {
        return resourceCulture;
    }
    
    /// <summary>
    ///   Overrides the current thread's CurrentUICulture property for all
    ///   resource lookups using this strongly typed resource class.
    /// </summary>
    internal static void SetCulture(CultureInfo culture) {
        resourceCulture = culture;
    }
    
    private static string GetText(int key) {
        return GetResourceManager().GetString(StringDecoder.Decode(key), resourceCulture);
    }
    
    private static Bitmap GetImage(int key) {
        return (Bitmap)GetResourceManager().GetObject(StringDecoder.Decode(key), resourceCulture);
    }
    
    internal static string LocalizedText1() { return GetText(-721622056); }
    internal static string LocalizedText2() { return GetText(-721622021); }
    internal static string LocalizedText3() { return GetText(-721622499); }
    internal static string LocalizedText4() { return GetText(-721622521); }
    internal static string LocalizedText5() { return GetText(-721622496); }
    internal static Bitmap LocalizedImage6() { return GetImage(-721622403); }
    internal static Bitmap LocalizedImage7() { return GetImage(-721622413); }
    internal static string LocalizedText8() { return GetText(-721622376); }
    internal static string LocalizedText9() { return GetText(-721622390); }
    internal static string LocalizedText10() { return GetText(-721622351); }
    internal static string LocalizedText11() { return GetText(-721622308); }
    internal static string LocalizedText12() { return GetText(-721622325); }
    internal static string LocalizedText13() { return GetText(-721622282); }
    internal static string LocalizedText14() { return GetText(-721623777); }
    internal static string LocalizedText15() { return GetText(-721623799); }
    internal static string LocalizedText16() { return GetText(-721623760); }
    internal static string LocalizedText17() { return GetText(-721623741); }
    internal static string LocalizedText18() { return GetText(-721623662); }
    internal static string LocalizedText19() { return GetText(-721623640); }
    internal static string LocalizedText20() { return GetText(-721623611); }
    internal static string LocalizedText21() { return GetText(-721624035); }
    internal static string LocalizedText22() { return GetText(-721624011); }
    internal static string LocalizedText23() { return GetText(-721623971); }
    internal static string LocalizedText24() { return GetText(-721623997); }
    internal static string LocalizedText25() { return GetText(-721623956); }
    internal static string LocalizedText26() { return GetText(-721623911); }
    internal static string LocalizedText27() { return GetText(-721623931); }
    internal static string LocalizedText28() { return GetText(-721623887); }
    internal static Bitmap LocalizedImage29() { return GetImage(-721623844); }
    internal static string LocalizedText30() { return GetText(-721623861); }
    internal static string LocalizedText31() { return GetText(-721623818); }
    internal static Bitmap LocalizedImage32() { return GetImage(-721623272); }
    internal static string LocalizedText33() { return GetText(-721623234); }
    internal static Bitmap LocalizedImage34() { return GetImage(-721623264); }
    internal static string LocalizedText35() { return GetText(-721623224); }
    internal static string LocalizedText36() { return GetText(-721623188); }
    internal static string LocalizedText37() { return GetText(-721623152); }
    internal static Bitmap LocalizedImage38() { return GetImage(-721623119); }
    internal static string LocalizedText39() { return GetText(-721623082); }
    internal static string LocalizedText40() { return GetText(-721623049); }
    internal static Bitmap LocalizedImage41() { return GetImage(-721623523); }
    internal static string LocalizedText42() { return GetText(-721623541); }
    internal static Bitmap LocalizedImage43() { return GetImage(-721623503); }
    internal static string LocalizedText44() { return GetText(-721623514); }
    internal static Bitmap LocalizedImage45() { return GetImage(-721623481); }
    internal static string LocalizedText46() { return GetText(-721623438); }
    internal static string LocalizedText47() { return GetText(-721623406); }
    internal static string LocalizedText48() { return GetText(-721623374); }
    internal static string LocalizedText49() { return GetText(-721623343); }
    internal static Bitmap LocalizedImage50() { return GetImage(-721623308); }
    internal static string LocalizedText51() { return GetText(-721623321); }
    internal static string LocalizedText52() { return GetText(-721624819); }
    internal static string LocalizedText53() { return GetText(-721624777); }
    internal static Bitmap LocalizedImage54() { return GetImage(-721624740); }
    internal static Bitmap LocalizedImage55() { return GetImage(-721624763); }
    internal static string LocalizedText56() { return GetText(-721624722); }
    internal static Bitmap LocalizedImage57() { return GetImage(-721624686); }
    internal static string LocalizedText58() { return GetText(-721624650); }
    internal static string LocalizedText59() { return GetText(-721624614); }
    internal static Bitmap LocalizedImage60() { return GetImage(-721624633); }
    internal static string LocalizedText61() { return GetText(-721624592); }
    internal static string LocalizedText62() { return GetText(-721625059); }
    internal static string LocalizedText63() { return GetText(-721625031); }
    internal static string LocalizedText64() { return GetText(-721625003); }
    internal static string LocalizedText65() { return GetText(-721624978); }
    internal static string LocalizedText66() { return GetText(-721624944); }
    internal static string LocalizedText67() { return GetText(-721624901); }
    internal static string LocalizedText68() { return GetText(-721624867); }
    internal static string LocalizedText69() { return GetText(-721624894); }
    internal static string LocalizedText70() { return GetText(-721624864); }
    internal static string LocalizedText71() { return GetText(-721624268); }
    internal static Bitmap LocalizedImage72() { return GetImage(-721624235); }
    internal static string LocalizedText73() { return GetText(-721624252); }
    internal static Bitmap LocalizedImage74() { return GetImage(-721624217); }
    internal static string LocalizedText75() { return GetText(-721624172); }
    internal static string LocalizedText76() { return GetText(-721624138); }
    internal static string LocalizedText77() { return GetText(-721624110); }
    internal static string LocalizedText78() { return GetText(-721624070); }
    internal static string LocalizedText79() { return GetText(-721624563); }
    internal static string LocalizedText80() { return GetText(-721624532); }
    internal static string LocalizedText81() { return GetText(-721624506); }
    internal static string LocalizedText82() { return GetText(-721624480); }
    internal static string LocalizedText83() { return GetText(-721624395); }
    internal static string LocalizedText84() { return GetText(-721624354); }
    internal static string LocalizedText85() { return GetText(-721624336); }
    internal static string LocalizedText86() { return GetText(-721625840); }
    internal static string LocalizedText87() { return GetText(-721625810); }
    internal static string LocalizedText88() { return GetText(-721625783); }
    internal static string LocalizedText89() { return GetText(-721625752); }
    internal static string LocalizedText90() { return GetText(-721625726); }
    internal static string LocalizedText91() { return GetText(-721625638); }
    internal static string LocalizedText92() { return GetText(-721625627); }
    internal static string LocalizedText93() { return GetText(-721626049); }
    internal static string LocalizedText94() { return GetText(-721626018); }
    internal static string LocalizedText95() { return GetText(-721625986); }
    internal static string LocalizedText96() { return GetText(-721625967); }
    internal static string LocalizedText97() { return GetText(-721625933); }
    internal static string LocalizedText98() { return GetText(-721625907); }
    internal static string LocalizedText99() { return GetText(-721625874); }
    internal static string LocalizedText100() { return GetText(-721625326); }
    internal static string LocalizedText101() { return GetText(-721625289); }
    internal static string LocalizedText102() { return GetText(-721625249); }
    internal static string LocalizedText103() { return GetText(-721625280); }
    internal static Bitmap LocalizedImage104() { return GetImage(-721625236); }
    internal static string LocalizedText105() { return GetText(-721625187); }
    internal static string LocalizedText106() { return GetText(-721625209); }
    internal static string LocalizedText107() { return GetText(-721625170); }
    internal static string LocalizedText108() { return GetText(-721625136); }
    internal static string LocalizedText109() { return GetText(-721625099); }
    internal static string LocalizedText110() { return GetText(-721625573); }
    internal static string LocalizedText111() { return GetText(-721625542); }
    internal static string LocalizedText112() { return GetText(-721625510); }
    internal static string LocalizedText113() { return GetText(-721625480); }
    internal static string LocalizedText114() { return GetText(-721625445); }
    internal static string LocalizedText115() { return GetText(-721625420); }
    internal static string LocalizedText116() { return GetText(-721625386); }
    internal static string LocalizedText117() { return GetText(-721625354); }
    internal static string LocalizedText118() { return GetText(-721626859); }
    internal static string LocalizedText119() { return GetText(-721626835); }
    internal static string LocalizedText120() { return GetText(-721626801); }
    internal static string LocalizedText121() { return GetText(-721626773); }
    internal static string LocalizedText122() { return GetText(-721626737); }
    internal static string LocalizedText123() { return GetText(-721626709); }
    internal static string LocalizedText124() { return GetText(-721626683); }
    internal static string LocalizedText125() { return GetText(-721626655); }
    internal static string LocalizedText126() { return GetText(-721627134); }
    internal static string LocalizedText127() { return GetText(-721627097); }
    internal static string LocalizedText128() { return GetText(-721627011); }
    internal static string LocalizedText129() { return GetText(-721627039); }
    internal static string LocalizedText130() { return GetText(-721627001); }
    internal static string LocalizedText131() { return GetText(-721626959); }
    internal static Bitmap LocalizedImage132() { return GetImage(-721626923); }
    internal static string LocalizedText133() { return GetText(-721626942); }
    internal static string LocalizedText134() { return GetText(-721626905); }
    internal static string LocalizedText135() { return GetText(-721626360); }
    internal static string LocalizedText136() { return GetText(-721626319); }
    internal static string LocalizedText137() { return GetText(-721626278); }
    internal static string LocalizedText138() { return GetText(-721626304); }
    internal static string LocalizedText139() { return GetText(-721626262); }
    internal static Bitmap LocalizedImage140() { return GetImage(-721626180); }
    internal static string LocalizedText141() { return GetText(-721626148); }
    internal static string LocalizedText142() { return GetText(-721626120); }
    internal static string LocalizedText143() { return GetText(-721626604); }
    internal static string LocalizedText144() { return GetText(-721626569); }
    internal static string LocalizedText145() { return GetText(-721626550); }
    internal static string LocalizedText146() { return GetText(-721626526); }
    internal static Bitmap LocalizedImage147() { return GetImage(-721626444); }
    internal static string LocalizedText148() { return GetText(-721626418); }
    internal static string LocalizedText149() { return GetText(-721626400); }
    internal static Bitmap LocalizedImage150() { return GetImage(-721627841); }
    internal static string LocalizedText151() { return GetText(-721627814); }
    internal static string LocalizedText152() { return GetText(-721627791); }
    internal static string LocalizedText153() { return GetText(-721627749); }
    internal static Bitmap LocalizedImage154() { return GetImage(-721627719); }
    internal static string LocalizedText155() { return GetText(-721627681); }
    internal static string LocalizedText156() { return GetText(-721627651); }
    internal static string LocalizedText157() { return GetText(-721627675); }
    internal static Bitmap LocalizedImage158() { return GetImage(-721628147); }
    internal static string LocalizedText159() { return GetText(-721628107); }
    internal static string LocalizedText160() { return GetText(-721628067); }
    internal static Bitmap LocalizedImage161() { return GetImage(-721628088); }
    internal static string LocalizedText162() { return GetText(-721628041); }
    internal static Bitmap LocalizedImage163() { return GetImage(-721628062); }
    internal static string LocalizedText164() { return GetText(-721628027); }
    internal static string LocalizedText165() { return GetText(-721627989); }
    internal static string LocalizedText166() { return GetText(-721627954); }
    internal static Bitmap LocalizedImage167() { return GetImage(-721627916); }
    internal static string LocalizedText168() { return GetText(-721627934); }
    internal static string LocalizedText169() { return GetText(-721627384); }
    internal static string LocalizedText170() { return GetText(-721627300); }
    internal static string LocalizedText171() { return GetText(-721627326); }
    internal static string LocalizedText172() { return GetText(-721627294); }
    internal static string LocalizedText173() { return GetText(-721627263); }
    internal static string LocalizedText174() { return GetText(-721627171); }
    internal static string LocalizedText175() { return GetText(-721627139); }
}
