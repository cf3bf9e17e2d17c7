[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
internal sealed partial class MessageTexts {
    /// <summary>
    /// Created by GetResourceManager on first use and then shared by every accessor; it stays null
    /// until the first lookup.
    /// </summary>
    private static global::System.Resources.ResourceManager resourceManager;

    /// <summary>
    /// Null by default, which makes ResourceManager use the current thread's UI culture. Being
    /// static, a culture set here applies to every later lookup from any caller.
    /// </summary>
    private static global::System.Globalization.CultureInfo resourceCulture;

    /// <summary>
    /// The class has only static members, so an instance carries no state.
    /// </summary>
    internal MessageTexts() { }

    /// <summary>
    /// Builds the manager on the first call over the resources embedded in this class's assembly,
    /// then returns that same instance. The base name is StringTable.sl's result; if no resources
    /// exist under it, lookups throw MissingManifestResourceException.
    /// </summary>
    internal static global::System.Resources.ResourceManager GetResourceManager() { if ((MessageTexts.resourceManager == null)) { global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager(StringTable.sl(-1373198918), typeof(MessageTexts).Assembly); MessageTexts.resourceManager = temp; } return MessageTexts.resourceManager; }

    /// <summary>
    /// Returns the override culture, or null when none is set.
    /// </summary>
    internal static global::System.Globalization.CultureInfo GetCulture() { return MessageTexts.resourceCulture; }

    /// <summary>
    /// Passing null restores lookups to the current UI culture; any culture set here changes the
    /// result of every accessor called afterward.
    /// </summary>
    internal static void SetCulture(global::System.Globalization.CultureInfo culture) { MessageTexts.resourceCulture = culture; }

    /// <summary>
    /// StringTable.sl is evaluated for the resource name on every call. GetString then searches
    /// resourceCulture, falls back through parent cultures to the neutral resources, and returns
    /// null when no entry has that name.
    /// </summary>
    internal static string hd() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373193659), MessageTexts.resourceCulture); }

    /// <summary>
    /// If an entry under this name exists but is not a string, GetString throws
    /// InvalidOperationException instead of returning it.
    /// </summary>
    internal static string he() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373193626), MessageTexts.resourceCulture); }

    internal static string hf() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373193728), MessageTexts.resourceCulture); }

    internal static string hg() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373193702), MessageTexts.resourceCulture); }

    internal static string hh() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373193667), MessageTexts.resourceCulture); }

    /// <summary>
    /// Images go through GetObject and are then cast. A missing entry yields null, which passes
    /// through the cast, while an entry of another type throws InvalidCastException.
    /// </summary>
    internal static global::System.Drawing.Bitmap hi() { return ((global::System.Drawing.Bitmap)(MessageTexts.GetResourceManager().GetObject(StringTable.sl(-1373193504), MessageTexts.resourceCulture))); }

    /// <summary>
    /// Same GetObject lookup and Bitmap cast as hi; only the resource name differs.
    /// </summary>
    internal static global::System.Drawing.Bitmap hj() { return ((global::System.Drawing.Bitmap)(MessageTexts.GetResourceManager().GetObject(StringTable.sl(-1373193490), MessageTexts.resourceCulture))); }

    internal static string hk() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373193595), MessageTexts.resourceCulture); }

    /// <summary>
    /// Name matching is case-sensitive because the manager's IgnoreCase stays at its default of
    /// false.
    /// </summary>
    internal static string hl() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373193567), MessageTexts.resourceCulture); }

    internal static string hm() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373193390), MessageTexts.resourceCulture); }

    internal static string hn() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373193469), MessageTexts.resourceCulture); }

    internal static string ho() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373193429), MessageTexts.resourceCulture); }

    internal static string hp() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373193277), MessageTexts.resourceCulture); }

    /// <summary>
    /// Bitmap lookups use resourceCulture as well, so a culture-specific image is preferred over
    /// the neutral one when both exist.
    /// </summary>
    internal static global::System.Drawing.Bitmap hq() { return ((global::System.Drawing.Bitmap)(MessageTexts.GetResourceManager().GetObject(StringTable.sl(-1373193251), MessageTexts.resourceCulture))); }

    internal static string hr() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373193221), MessageTexts.resourceCulture); }

    /// <summary>
    /// Returns null instead of throwing when no image has this name, so callers must handle a
    /// missing bitmap.
    /// </summary>
    internal static global::System.Drawing.Bitmap hs() { return ((global::System.Drawing.Bitmap)(MessageTexts.GetResourceManager().GetObject(StringTable.sl(-1373193323), MessageTexts.resourceCulture))); }

    internal static string ht() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373193299), MessageTexts.resourceCulture); }

    /// <summary>
    /// Nothing is cached in this class apart from the manager itself, so each call repeats the
    /// whole lookup.
    /// </summary>
    internal static string hu() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373194167), MessageTexts.resourceCulture); }

    internal static string hv() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373194139), MessageTexts.resourceCulture); }

    /// <summary>
    /// Cast follows GetObject directly, so a non-image entry under this name fails with
    /// InvalidCastException at the call.
    /// </summary>
    internal static global::System.Drawing.Bitmap hw() { return ((global::System.Drawing.Bitmap)(MessageTexts.GetResourceManager().GetObject(StringTable.sl(-1373194236), MessageTexts.resourceCulture))); }

    internal static string hx() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373194205), MessageTexts.resourceCulture); }

    /// <summary>
    /// Resolved through the same culture chain as the string accessors: resourceCulture first, then
    /// its parents, then the neutral resources.
    /// </summary>
    internal static global::System.Drawing.Bitmap hy() { return ((global::System.Drawing.Bitmap)(MessageTexts.GetResourceManager().GetObject(StringTable.sl(-1373194046), MessageTexts.resourceCulture))); }

    internal static string hz() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373194022), MessageTexts.resourceCulture); }

    internal static string ia() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373194110), MessageTexts.resourceCulture); }

    internal static string ib() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373194076), MessageTexts.resourceCulture); }

    internal static string ic() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373193914), MessageTexts.resourceCulture); }

    /// <summary>
    /// Like the other Bitmap accessors, this succeeds only if the entry found under the name is a
    /// Bitmap or is absent.
    /// </summary>
    internal static global::System.Drawing.Bitmap id() { return ((global::System.Drawing.Bitmap)(MessageTexts.GetResourceManager().GetObject(StringTable.sl(-1373193892), MessageTexts.resourceCulture))); }

    internal static string ie() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373193870), MessageTexts.resourceCulture); }

    internal static string ig() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373193976), MessageTexts.resourceCulture); }

    /// <summary>
    /// Changing the culture with SetCulture between calls can make this return a different image.
    /// </summary>
    internal static global::System.Drawing.Bitmap ih() { return ((global::System.Drawing.Bitmap)(MessageTexts.GetResourceManager().GetObject(StringTable.sl(-1373193945), MessageTexts.resourceCulture))); }

    internal static string ii() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373193924), MessageTexts.resourceCulture); }

    internal static string ij() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373193764), MessageTexts.resourceCulture); }

    /// <summary>
    /// Text returned here follows resourceCulture, or the current UI culture when that is null.
    /// </summary>
    internal static string ik() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373193732), MessageTexts.resourceCulture); }

    internal static string il() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373193831), MessageTexts.resourceCulture); }

    /// <summary>
    /// A null result means no culture in the fallback chain holds an entry under this name.
    /// </summary>
    internal static global::System.Drawing.Bitmap im() { return ((global::System.Drawing.Bitmap)(MessageTexts.GetResourceManager().GetObject(StringTable.sl(-1373193802), MessageTexts.resourceCulture))); }

    internal static string io() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373192633), MessageTexts.resourceCulture); }

    internal static string ip() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373192611), MessageTexts.resourceCulture); }

    /// <summary>
    /// The resource name comes from StringTable.sl, which is evaluated again on each call, just as
    /// in the string accessors.
    /// </summary>
    internal static global::System.Drawing.Bitmap iq() { return ((global::System.Drawing.Bitmap)(MessageTexts.GetResourceManager().GetObject(StringTable.sl(-1373192588), MessageTexts.resourceCulture))); }

    /// <summary>
    /// GetObject is used because an image is not a string entry, and GetString would throw
    /// InvalidOperationException on it.
    /// </summary>
    internal static global::System.Drawing.Bitmap ir() { return ((global::System.Drawing.Bitmap)(MessageTexts.GetResourceManager().GetObject(StringTable.sl(-1373192693), MessageTexts.resourceCulture))); }

    internal static string it() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373192666), MessageTexts.resourceCulture); }

    /// <summary>
    /// An absent entry gives null; a present entry of the wrong type throws InvalidCastException.
    /// </summary>
    internal static global::System.Drawing.Bitmap iu() { return ((global::System.Drawing.Bitmap)(MessageTexts.GetResourceManager().GetObject(StringTable.sl(-1373192510), MessageTexts.resourceCulture))); }

    internal static string iv() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373192482), MessageTexts.resourceCulture); }

    internal static string iw() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373192454), MessageTexts.resourceCulture); }

    /// <summary>
    /// Shares the lazily built manager, so the first call from any accessor pays the setup cost for
    /// all of them.
    /// </summary>
    internal static global::System.Drawing.Bitmap ix() { return ((global::System.Drawing.Bitmap)(MessageTexts.GetResourceManager().GetObject(StringTable.sl(-1373192563), MessageTexts.resourceCulture))); }

    internal static string iy() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373192544), MessageTexts.resourceCulture); }

    internal static string iz() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373192525), MessageTexts.resourceCulture); }

    internal static string ja() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373192361), MessageTexts.resourceCulture); }

    internal static string jb() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373192325), MessageTexts.resourceCulture); }

    /// <summary>
    /// Returns null, not an empty string, when the name is missing from every culture searched.
    /// </summary>
    internal static string jc() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373192410), MessageTexts.resourceCulture); }

    internal static string jd() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373192256), MessageTexts.resourceCulture); }

    internal static string je() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373192231), MessageTexts.resourceCulture); }

    internal static string jf() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373192205), MessageTexts.resourceCulture); }

    internal static string jg() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373192302), MessageTexts.resourceCulture); }

    internal static string jh() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373192272), MessageTexts.resourceCulture); }

    internal static string ji() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373193124), MessageTexts.resourceCulture); }

    internal static string jj() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373193093), MessageTexts.resourceCulture); }

    internal static string jk() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373193188), MessageTexts.resourceCulture); }

    internal static string jl() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373193154), MessageTexts.resourceCulture); }

    /// <summary>
    /// ManagerFormatInfo returns this value as its Description, so that description follows
    /// resourceCulture like any other text here.
    /// </summary>
    internal static string jm() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373192990), MessageTexts.resourceCulture); }

    internal static string jn() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373192961), MessageTexts.resourceCulture); }

    internal static string jo() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373193048), MessageTexts.resourceCulture); }

    internal static string jp() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373192887), MessageTexts.resourceCulture); }

    internal static string jq() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373192845), MessageTexts.resourceCulture); }

    /// <summary>
    /// The result depends on the culture at the time of the call; it is not fixed at load time.
    /// </summary>
    internal static string jr() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373192939), MessageTexts.resourceCulture); }

    internal static string js() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373192768), MessageTexts.resourceCulture); }

    internal static string jt() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373192741), MessageTexts.resourceCulture); }

    internal static string ju() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373192827), MessageTexts.resourceCulture); }

    internal static string jv() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373192795), MessageTexts.resourceCulture); }

    internal static string jw() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373195701), MessageTexts.resourceCulture); }

    internal static string jx() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373195668), MessageTexts.resourceCulture); }

    internal static string jy() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373195756), MessageTexts.resourceCulture); }

    internal static string jz() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373195579), MessageTexts.resourceCulture); }

    internal static string ka() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373195537), MessageTexts.resourceCulture); }

    internal static string kb() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373195632), MessageTexts.resourceCulture); }

    /// <summary>
    /// If the resources have no entry under this name, the call yields null rather than failing.
    /// </summary>
    internal static string kc() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373195600), MessageTexts.resourceCulture); }

    internal static string kd() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373195431), MessageTexts.resourceCulture); }

    internal static string ke() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373195397), MessageTexts.resourceCulture); }

    internal static string kf() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373195491), MessageTexts.resourceCulture); }

    internal static string kg() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373195328), MessageTexts.resourceCulture); }

    internal static string kh() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373195301), MessageTexts.resourceCulture); }

    internal static string ki() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373195281), MessageTexts.resourceCulture); }

    internal static string kj() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373195383), MessageTexts.resourceCulture); }

    internal static string kk() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373195358), MessageTexts.resourceCulture); }

    internal static string kl() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373195332), MessageTexts.resourceCulture); }

    /// <summary>
    /// Lookup goes through the shared manager, so SetCulture affects this text exactly as it
    /// affects the images.
    /// </summary>
    internal static string km() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373196201), MessageTexts.resourceCulture); }

    internal static string kn() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373196171), MessageTexts.resourceCulture); }

    internal static string ko() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373196266), MessageTexts.resourceCulture); }

    internal static string kp() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373196234), MessageTexts.resourceCulture); }

    internal static string kq() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373196076), MessageTexts.resourceCulture); }

    internal static string kr() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373196043), MessageTexts.resourceCulture); }

    internal static string ks() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373196136), MessageTexts.resourceCulture); }

    internal static string kt() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373196102), MessageTexts.resourceCulture); }

    internal static string ku() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373195942), MessageTexts.resourceCulture); }

    internal static string kv() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373195913), MessageTexts.resourceCulture); }

    internal static string kw() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373196001), MessageTexts.resourceCulture); }

    internal static string kx() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373195839), MessageTexts.resourceCulture); }

    internal static string ky() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373195803), MessageTexts.resourceCulture); }

    internal static string kz() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373195903), MessageTexts.resourceCulture); }

    internal static string la() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373195867), MessageTexts.resourceCulture); }

    /// <summary>
    /// A non-string entry under this name makes the call throw InvalidOperationException.
    /// </summary>
    internal static string lb() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373194681), MessageTexts.resourceCulture); }

    internal static string lc() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373194645), MessageTexts.resourceCulture); }

    internal static string ld() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373194738), MessageTexts.resourceCulture); }

    internal static string le() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373194711), MessageTexts.resourceCulture); }

    internal static string lf() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373194545), MessageTexts.resourceCulture); }

    internal static string lg() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373194517), MessageTexts.resourceCulture); }

    internal static string lh() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373194615), MessageTexts.resourceCulture); }

    internal static string li() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373194597), MessageTexts.resourceCulture); }

    /// <summary>
    /// Image lookup: GetObject under StringTable.sl's name with resourceCulture, then a cast to
    /// Bitmap.
    /// </summary>
    internal static global::System.Drawing.Bitmap lj() { return ((global::System.Drawing.Bitmap)(MessageTexts.GetResourceManager().GetObject(StringTable.sl(-1373194569), MessageTexts.resourceCulture))); }

    internal static string lk() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373194418), MessageTexts.resourceCulture); }

    internal static string ll() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373194391), MessageTexts.resourceCulture); }

    internal static string lm() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373194492), MessageTexts.resourceCulture); }

    internal static string ln() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373194469), MessageTexts.resourceCulture); }

    internal static string lo() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373194442), MessageTexts.resourceCulture); }

    internal static string lp() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373194292), MessageTexts.resourceCulture); }

    internal static string lq() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373194266), MessageTexts.resourceCulture); }

    /// <summary>
    /// A null from GetObject passes through the cast; any other non-Bitmap object throws
    /// InvalidCastException.
    /// </summary>
    internal static global::System.Drawing.Bitmap lr() { return ((global::System.Drawing.Bitmap)(MessageTexts.GetResourceManager().GetObject(StringTable.sl(-1373194352), MessageTexts.resourceCulture))); }

    internal static string ls() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373194320), MessageTexts.resourceCulture); }

    internal static string lt() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373195180), MessageTexts.resourceCulture); }

    internal static string lu() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373195144), MessageTexts.resourceCulture); }

    internal static string lv() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373195239), MessageTexts.resourceCulture); }

    /// <summary>
    /// Follows the same culture fallback as the text accessors, ending at the neutral resources.
    /// </summary>
    internal static global::System.Drawing.Bitmap lw() { return ((global::System.Drawing.Bitmap)(MessageTexts.GetResourceManager().GetObject(StringTable.sl(-1373195069), MessageTexts.resourceCulture))); }

    internal static string lx() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373195027), MessageTexts.resourceCulture); }

    internal static string ly() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373195113), MessageTexts.resourceCulture); }

    /// <summary>
    /// Missing images come back as null rather than raising an exception.
    /// </summary>
    internal static global::System.Drawing.Bitmap lz() { return ((global::System.Drawing.Bitmap)(MessageTexts.GetResourceManager().GetObject(StringTable.sl(-1373195076), MessageTexts.resourceCulture))); }

    internal static string ma() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373194911), MessageTexts.resourceCulture); }

    internal static string mb() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373195002), MessageTexts.resourceCulture); }

    internal static string mc() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373194976), MessageTexts.resourceCulture); }

    /// <summary>
    /// Looked up anew on every call through the shared manager.
    /// </summary>
    internal static global::System.Drawing.Bitmap md() { return ((global::System.Drawing.Bitmap)(MessageTexts.GetResourceManager().GetObject(StringTable.sl(-1373194946), MessageTexts.resourceCulture))); }

    internal static string me() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373194788), MessageTexts.resourceCulture); }

    internal static string mf() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373194758), MessageTexts.resourceCulture); }

    /// <summary>
    /// Only the resource name separates this accessor from the other Bitmap accessors.
    /// </summary>
    internal static global::System.Drawing.Bitmap mg() { return ((global::System.Drawing.Bitmap)(MessageTexts.GetResourceManager().GetObject(StringTable.sl(-1373194862), MessageTexts.resourceCulture))); }

    internal static string mh() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373194838), MessageTexts.resourceCulture); }

    internal static string mi() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373205950), MessageTexts.resourceCulture); }

    /// <summary>
    /// SetCulture with a different culture may change which image this returns.
    /// </summary>
    internal static global::System.Drawing.Bitmap mj() { return ((global::System.Drawing.Bitmap)(MessageTexts.GetResourceManager().GetObject(StringTable.sl(-1373205929), MessageTexts.resourceCulture))); }

    internal static string mk() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373205908), MessageTexts.resourceCulture); }

    internal static string ml() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373206015), MessageTexts.resourceCulture); }

    internal static string mm() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373205985), MessageTexts.resourceCulture); }

    internal static string mn() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373205956), MessageTexts.resourceCulture); }

    /// <summary>
    /// The cast to Bitmap throws InvalidCastException when the entry holds any other type.
    /// </summary>
    internal static global::System.Drawing.Bitmap mo() { return ((global::System.Drawing.Bitmap)(MessageTexts.GetResourceManager().GetObject(StringTable.sl(-1373205806), MessageTexts.resourceCulture))); }

    internal static string mp() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373205784), MessageTexts.resourceCulture); }

    internal static string mq() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373205762), MessageTexts.resourceCulture); }

    internal static string mr() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373205846), MessageTexts.resourceCulture); }

    internal static string ms() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373205688), MessageTexts.resourceCulture); }

    internal static string mt() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373205656), MessageTexts.resourceCulture); }

    internal static string mu() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373205755), MessageTexts.resourceCulture); }

    internal static string mv() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373205719), MessageTexts.resourceCulture); }

    /// <summary>
    /// Like every string accessor, this returns null for a missing name and throws
    /// InvalidOperationException when the name holds a non-string entry.
    /// </summary>
    internal static string mw() { return MessageTexts.GetResourceManager().GetString(StringTable.sl(-1373205559), MessageTexts.resourceCulture); }
}
