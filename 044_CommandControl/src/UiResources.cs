/*
 * Gives typed access to the assembly's embedded resources. Each getter resolves its resource name
 * through ManifestStringTable.ResolveString, then reads that entry from one shared ResourceManager
 * with the culture stored by SetCulture. Strings come from GetString, and bitmaps and icons come
 * from GetObject with a cast. The manager is built on first use and kept. The culture starts null,
 * so lookups follow the calling thread's CurrentUICulture until SetCulture is called. The missing
 * XML comment warning CS1591 is turned off for this class and restored after it.
 */
#pragma warning disable CS1591

/// <summary>
///   Denne klasse er generet af StornlyTypedResourceBuilder
///   klassen via et værktøj som f.eks. ResGen eller Visual Studio.
///   For at føje eller fjerne et medlem, skal du redigere .ResX-filen og derefter køre ResGen
///   igen med /str indstillingen, eller du skal genopbygge dit VS-projekt.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
[global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
internal sealed class UiResources {
    
    /// <summary>
    /// Manager shared by every getter. It stays null until GetResourceManager first runs and is
    /// reused after that.
    /// </summary>
    private static global::System.Resources.ResourceManager resourceMan;
    
    /// <summary>
    /// Culture passed to every lookup. Null by default, which ResourceManager treats as the current
    /// thread's CurrentUICulture. The field is static, so a value set here applies to lookups from
    /// every thread.
    /// </summary>
    private static global::System.Globalization.CultureInfo resourceCulture;
    
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    internal UiResources() {
    }
    
    /// <summary>
    ///   Returnerer den cachede ResourceManager instans, der anvendes af denne klasse.
    /// </summary>
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static global::System.Resources.ResourceManager GetResourceManager() {
        // The manager is built on the first call and the same instance is returned after that. It
        // looks up the resolved base name among this assembly's embedded resources and, for a
        // specific culture, its satellite assemblies.
        if (resourceMan == null) {
            resourceMan = new global::System.Resources.ResourceManager(ManifestStringTable.ResolveString(-1378809079), typeof(UiResources).Assembly);
        }
        return resourceMan;
    }
    
    /// <summary>
    ///   Tilsidesætter den aktuelle tråds CurrentUICulture egenskab for alle
    ///   ressource opslag med denne stærkt indskrevne ressource klasse.
    /// </summary>
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static global::System.Globalization.CultureInfo GetCulture() {
        // Returns null unless SetCulture has stored a culture.
        return resourceCulture;
    }
    
    /// <summary>
    ///   Tilsidesætter den aktuelle tråds CurrentUICulture egenskab for alle
    ///   ressource opslag med denne stærkt indskrevne ressource klasse.
    /// </summary>
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static void SetCulture(global::System.Globalization.CultureInfo value) {
        // Passing null restores lookups that follow each thread's own CurrentUICulture. The new
        // value is seen by every getter called after it, because all of them read this one static
        // field.
        resourceCulture = value;
    }
    
    internal static string ResourceText01() {
        // Text getters resolve their name again on every call; nothing keeps the resolved name or
        // the string. GetString returns null when no culture in the fallback chain has the entry.
        // It throws MissingManifestResourceException when even the neutral resources for the base
        // name cannot be found.
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378809086), resourceCulture);
    }
    
    internal static string ResourceText02() {
        // With a culture of fr-FR, the lookup tries fr-FR, then fr, then the neutral resources,
        // and returns the first match.
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378808845), resourceCulture);
    }
    
    internal static string ResourceText03() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378808864), resourceCulture);
    }
    
    internal static string ResourceText04() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378808879), resourceCulture);
    }
    
    internal static string ResourceText05() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378808890), resourceCulture);
    }
    
    internal static string ResourceText06() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378808928), resourceCulture);
    }
    
    internal static string ResourceText07() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378806663), resourceCulture);
    }
    
    internal static string ResourceText08() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378806688), resourceCulture);
    }
    
    internal static global::System.Drawing.Bitmap ResourceImage01() {
        // Image getters use GetObject and cast the result to Bitmap. A missing entry returns null,
        // because a null reference casts without error. An entry stored as any other type makes
        // the cast throw InvalidCastException.
        object obj = GetResourceManager().GetObject(ManifestStringTable.ResolveString(-1378806718), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap ResourceImage02() {
        // Like every getter here, this reads through GetResourceManager, so the first image or
        // text request builds the manager.
        object obj = GetResourceManager().GetObject(ManifestStringTable.ResolveString(-1378806743), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap ResourceImage03() {
        object obj = GetResourceManager().GetObject(ManifestStringTable.ResolveString(-1378806769), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap ResourceImage04() {
        object obj = GetResourceManager().GetObject(ManifestStringTable.ResolveString(-1378806533), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap ResourceImage05() {
        object obj = GetResourceManager().GetObject(ManifestStringTable.ResolveString(-1378806553), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap ResourceImage06() {
        object obj = GetResourceManager().GetObject(ManifestStringTable.ResolveString(-1378806579), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap ResourceImage07() {
        object obj = GetResourceManager().GetObject(ManifestStringTable.ResolveString(-1378806599), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static string ResourceText09() {
        // The value comes back as stored in the resources. No formatting or trimming is applied,
        // so any placeholders in the text must be filled by the caller.
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378806620), resourceCulture);
    }
    
    internal static string ResourceText10() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378806655), resourceCulture);
    }
    
    internal static string ResourceText11() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378806436), resourceCulture);
    }
    
    internal static string ResourceText12() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378806469), resourceCulture);
    }
    
    internal static string ResourceText13() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378806500), resourceCulture);
    }
    
    internal static string ResourceText14() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378806280), resourceCulture);
    }
    
    internal static string ResourceText15() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378806305), resourceCulture);
    }
    
    internal static string ResourceText16() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378806327), resourceCulture);
    }
    
    internal static string ResourceText17() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378806345), resourceCulture);
    }
    
    internal static string ResourceText18() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378806364), resourceCulture);
    }
    
    internal static string ResourceText19() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378806381), resourceCulture);
    }
    
    internal static string ResourceText20() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378806399), resourceCulture);
    }
    
    internal static string ResourceText21() {
        // A culture set through SetCulture overrides the thread's culture for this text as well,
        // so all texts switch language together.
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378806159), resourceCulture);
    }
    
    internal static string ResourceText22() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378806170), resourceCulture);
    }
    
    internal static string ResourceText23() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378806186), resourceCulture);
    }
    
    internal static string ResourceText24() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378806210), resourceCulture);
    }
    
    internal static string ResourceText25() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378806230), resourceCulture);
    }
    
    internal static string ResourceText26() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378806254), resourceCulture);
    }
    
    internal static string ResourceText27() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378806269), resourceCulture);
    }
    
    internal static string ResourceText28() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378806030), resourceCulture);
    }
    
    internal static string ResourceText29() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378806057), resourceCulture);
    }
    
    internal static string ResourceText30() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378806085), resourceCulture);
    }
    
    internal static string ResourceText31() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378806102), resourceCulture);
    }
    
    internal static string ResourceText32() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378806126), resourceCulture);
    }
    
    internal static string ResourceText33() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378805899), resourceCulture);
    }
    
    internal static string ResourceText34() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378805920), resourceCulture);
    }
    
    internal static string ResourceText35() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378805941), resourceCulture);
    }
    
    internal static string ResourceText36() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378805962), resourceCulture);
    }
    
    internal static string ResourceText37() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378805987), resourceCulture);
    }
    
    internal static string ResourceText38() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378806003), resourceCulture);
    }
    
    internal static string ResourceText39() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378805761), resourceCulture);
    }
    
    internal static string ResourceText40() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378805783), resourceCulture);
    }
    
    internal static string ResourceText41() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378805797), resourceCulture);
    }
    
    internal static string ResourceText42() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378805819), resourceCulture);
    }
    
    internal static string ResourceText43() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378805833), resourceCulture);
    }
    
    internal static string ResourceText44() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378805853), resourceCulture);
    }
    
    internal static string ResourceText45() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378805883), resourceCulture);
    }
    
    internal static string ResourceText46() {
        // FullSetAreaControl uses this text as the message of the 100% progress report after the
        // ExitMonitor, EnterMonitor and Reset states.
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378807698), resourceCulture);
    }
    
    internal static string ResourceText47() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378807724), resourceCulture);
    }
    
    internal static string ResourceText48() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378807754), resourceCulture);
    }
    
    internal static string ResourceText49() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378807783), resourceCulture);
    }
    
    internal static string ResourceText50() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378807800), resourceCulture);
    }
    
    internal static string ResourceText51() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378807563), resourceCulture);
    }
    
    internal static string ResourceText52() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378807588), resourceCulture);
    }
    
    internal static string ResourceText53() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378807613), resourceCulture);
    }
    
    internal static string ResourceText54() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378807644), resourceCulture);
    }
    
    internal static string ResourceText55() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378807667), resourceCulture);
    }
    
    internal static string ResourceText56() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378807443), resourceCulture);
    }
    
    internal static string ResourceText57() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378807476), resourceCulture);
    }
    
    internal static string ResourceText58() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378807504), resourceCulture);
    }
    
    internal static string ResourceText59() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378807534), resourceCulture);
    }
    
    internal static string ResourceText60() {
        // If SetCulture named a culture with no satellite entry for this text, the neutral value
        // is returned rather than null.
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378807309), resourceCulture);
    }
    
    internal static string ResourceText61() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378807351), resourceCulture);
    }
    
    internal static string ResourceText62() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378807378), resourceCulture);
    }
    
    internal static string ResourceText63() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378807402), resourceCulture);
    }
    
    internal static string ResourceText64() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378807170), resourceCulture);
    }
    
    internal static string ResourceText65() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378807203), resourceCulture);
    }
    
    internal static string ResourceText66() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378807222), resourceCulture);
    }
    
    internal static string ResourceText67() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378807251), resourceCulture);
    }
    
    internal static string ResourceText68() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378807268), resourceCulture);
    }
    
    internal static string ResourceText69() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378807282), resourceCulture);
    }
    
    internal static string ResourceText70() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378807046), resourceCulture);
    }
    
    internal static string ResourceText71() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378807075), resourceCulture);
    }
    
    internal static string ResourceText72() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378807112), resourceCulture);
    }
    
    internal static string ResourceText73() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378807144), resourceCulture);
    }
    
    internal static string ResourceText74() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378806921), resourceCulture);
    }
    
    internal static string ResourceText75() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378806970), resourceCulture);
    }
    
    internal static string ResourceText76() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378807018), resourceCulture);
    }
    
    internal static string ResourceText77() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378806803), resourceCulture);
    }
    
    internal static global::System.Drawing.Icon ResourceIcon01() {
        // Icon getters cast to System.Drawing.Icon. An entry stored as a Bitmap makes this cast
        // throw, even though the ResourceImage getters would accept it.
        object obj = GetResourceManager().GetObject(ManifestStringTable.ResolveString(-1378806823), resourceCulture);
        return ((global::System.Drawing.Icon)(obj));
    }
    
    internal static global::System.Drawing.Icon ResourceIcon02() {
        // Same pattern as ResourceIcon01: null for a missing entry, InvalidCastException for an
        // entry of another type.
        object obj = GetResourceManager().GetObject(ManifestStringTable.ResolveString(-1378806841), resourceCulture);
        return ((global::System.Drawing.Icon)(obj));
    }
    
    internal static string ResourceText78() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378806863), resourceCulture);
    }
    
    internal static string ResourceText79() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378806886), resourceCulture);
    }
    
    internal static string ResourceText80() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378804615), resourceCulture);
    }
    
    internal static string ResourceText81() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378804646), resourceCulture);
    }
    
    internal static string ResourceText82() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378804687), resourceCulture);
    }
    
    internal static string ResourceText83() {
        // SmsControl.GetLabel returns this text for SmsAction.DisableAlarmControl.
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378804703), resourceCulture);
    }
    
    internal static string ResourceText84() {
        // SmsControl.GetLabel returns this text for SmsAction.EnableAlarmControl.
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378804734), resourceCulture);
    }
    
    internal static string ResourceText85() {
        // SmsControl.GetLabel returns this text for SmsAction.MuteProhibited.
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378804516), resourceCulture);
    }
    
    internal static string ResourceText86() {
        // SmsControl.GetLabel returns this text for SmsAction.AreaToAlarm.
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378804549), resourceCulture);
    }
    
    internal static string ResourceText87() {
        // SmsControl.GetLabel returns this text for SmsAction.UserLogout.
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378804600), resourceCulture);
    }
    
    internal static string ResourceText88() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378804380), resourceCulture);
    }
    
    internal static string ResourceText89() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378804401), resourceCulture);
    }
    
    internal static string ResourceText90() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378804426), resourceCulture);
    }
    
    internal static string ResourceText91() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378804449), resourceCulture);
    }
    
    internal static string ResourceText92() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378804476), resourceCulture);
    }
    
    internal static string ResourceText93() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378804260), resourceCulture);
    }
    
    internal static string ResourceText94() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378804298), resourceCulture);
    }
    
    internal static string ResourceText95() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378804317), resourceCulture);
    }
    
    internal static string ResourceText96() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378804342), resourceCulture);
    }
    
    internal static string ResourceText97() {
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378804115), resourceCulture);
    }
    
    internal static string ResourceText98() {
        // Last getter in the class. Like the others, it returns null for an absent entry rather
        // than throwing, as long as the base resources exist.
        return GetResourceManager().GetString(ManifestStringTable.ResolveString(-1378804138), resourceCulture);
    }
}

#pragma warning restore CS1591
