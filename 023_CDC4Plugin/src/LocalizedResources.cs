/*
 * Gives static, strongly typed access to a resource set embedded in this assembly. Every getter
 * asks one lazily created ResourceManager for a single key and passes resourceCulture, so
 * SetResourceCulture changes the results of all later calls. Image getters fetch an object and
 * cast it to Bitmap; text getters use GetString.
 */
using System.Resources;
using System.Diagnostics;
using System.Globalization;
using System.Drawing;

/// <summary>
/// Strongly typed access to the "SYTELOR.bu" resources. Text getters return strings, and image getters
/// cast the stored object to a Bitmap.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
internal sealed class LocalizedResources {
    
    /// <summary>
    /// Null until the first GetResourceManager call, then reused.
    /// </summary>
    private static global::System.Resources.ResourceManager resourceManager;
    
    /// <summary>
    /// Null by default, which makes ResourceManager use the current UI culture.
    /// </summary>
    private static global::System.Globalization.CultureInfo resourceCulture;
    
    /// <summary>
    /// Every member is static, so the constructor does nothing.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    internal LocalizedResources() {
    }
    
    /// <summary>
    /// Creates the manager on first use, tied to this class's assembly, and returns that same
    /// instance afterwards.
    /// </summary>
    internal static global::System.Resources.ResourceManager GetResourceManager() {
        if (object.ReferenceEquals(resourceManager, null)) {
            global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SYTELOR.bu", typeof(LocalizedResources).Assembly);
            resourceManager = temp;
        }
        return resourceManager;
    }
    
    internal static global::System.Globalization.CultureInfo GetResourceCulture() {
        return resourceCulture;
    }

    /// <summary>
    /// Applies to every getter from the next call on, since the field is shared.
    /// </summary>
    internal static void SetResourceCulture(global::System.Globalization.CultureInfo value) {
        resourceCulture = value;
    }
    
    /// <summary>
    /// Returns null when no culture in the fallback chain defines this key.
    /// </summary>
    internal static string GetTextResource01() {
        return GetResourceManager().GetString("uoDoorAccessIcon16Qualifier", resourceCulture);
    }
    
    /// <summary>
    /// A missing key yields null; a non-Bitmap value throws InvalidCastException.
    /// </summary>
    internal static System.Drawing.Bitmap GetImageResource02() {
        object obj = GetResourceManager().GetObject("DoorDetectorDoorQualifierIcon32", resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
    }
    
    /// <summary>
    /// Throws InvalidOperationException if this key holds a non-string object.
    /// </summary>
    internal static string GetTextResource03() {
        return GetResourceManager().GetString("uoWindowSensorIcon16Qualifier", resourceCulture);
    }
    
    /// <summary>
    /// Null for a missing key rather than an exception.
    /// </summary>
    internal static System.Drawing.Bitmap GetImageResource04() {
        object obj = GetResourceManager().GetObject("uoWindowSensorIcon32Qualifier", resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
    }
    
    /// <summary>
    /// Resolved on every call, using resourceCulture as it is at that moment.
    /// </summary>
    internal static string GetTextResource05() {
        return GetResourceManager().GetString("uoMagneticContactIcon16MagneticContactQualifier", resourceCulture);
    }
    
    /// <summary>
    /// Same lookup as GetTextResource05, but for a different key.
    /// </summary>
    internal static string GetTextResource06() {
        return GetResourceManager().GetString("uoMagneticContactIcon16RemoteResetQualifier", resourceCulture);
    }
    
    /// <summary>
    /// The cast fails with InvalidCastException unless the object is a Bitmap.
    /// </summary>
    internal static System.Drawing.Bitmap GetImageResource07() {
        object obj = GetResourceManager().GetObject("uoMagneticContactIcon32MagneticContactQualifier", resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
    }
    
    /// <summary>
    /// Returns null when the key is absent in every fallback culture.
    /// </summary>
    internal static System.Drawing.Bitmap GetImageResource08() {
        object obj = GetResourceManager().GetObject("uoMagneticContactIcon32RemoteResetQualifier", resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
    }
    
    /// <summary>
    /// Null when the key is missing; nothing is cached in this class.
    /// </summary>
    internal static string GetTextResource09() {
        return GetResourceManager().GetString("uoGlassBreakIcon16GBShockQualifier", resourceCulture);
    }
    
    /// <summary>
    /// The culture set through SetResourceCulture changes which text comes back.
    /// </summary>
    internal static string GetTextResource10() {
        return GetResourceManager().GetString("uoGlassBreakIcon16GBSupervisionQualifier", resourceCulture);
    }
    
    /// <summary>
    /// Non-string values under this key make GetString throw.
    /// </summary>
    internal static string GetTextResource11() {
        return GetResourceManager().GetString("uoGlassBreakIcon16GGPipingSupQualifier", resourceCulture);
    }
    
    /// <summary>
    /// Returns null for a missing key instead of throwing.
    /// </summary>
    internal static string GetTextResource12() {
        return GetResourceManager().GetString("uoGlassBreakIcon16GGPipingSupTamperQualifier", resourceCulture);
    }
    
    /// <summary>
    /// Looked up on each call through the shared manager.
    /// </summary>
    internal static string GetTextResource13() {
        return GetResourceManager().GetString("uoGlassBreakIcon16GGRFullModeQualifier", resourceCulture);
    }
    
    /// <summary>
    /// Null when the key is absent for the culture and its fallbacks.
    /// </summary>
    internal static string GetTextResource14() {
        return GetResourceManager().GetString("uoGlassBreakIcon16GGRSmartModeQualifier", resourceCulture);
    }
    
    /// <summary>
    /// Distinct from the _1 key read by GetTextResource16.
    /// </summary>
    internal static string GetTextResource15() {
        return GetResourceManager().GetString("uoGlassBreakIcon16uioPackagingModeDetectionModeQualifier", resourceCulture);
    }
    
    /// <summary>
    /// Reads the _1 variant, which can hold different text from GetTextResource15.
    /// </summary>
    internal static string GetTextResource16() {
        return GetResourceManager().GetString("uoGlassBreakIcon16uioPackagingModeDetectionModeQualifier_1", resourceCulture);
    }
    
    /// <summary>
    /// DeviceConfiguration.GetDecimalKeyText uses this text as its ArgumentException message.
    /// </summary>
    internal static string GetTextResource17() {
        return GetResourceManager().GetString("uoGlassBreakIcon16uioSupervisedQualifier", resourceCulture);
    }
    
    /// <summary>
    /// Null for a missing key; the culture is read at call time.
    /// </summary>
    internal static string GetTextResource18() {
        return GetResourceManager().GetString("uoGlassBreakIcon16uioSuperviseTamperQualifier", resourceCulture);
    }
    
    /// <summary>
    /// Non-Bitmap values throw InvalidCastException at the cast.
    /// </summary>
    internal static System.Drawing.Bitmap GetImageResource19() {
        object obj = GetResourceManager().GetObject("uoGlassBreakIcon32GBSupervisionQualifier", resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
    }
    
    /// <summary>
    /// Fetched as text with GetString, which throws if the stored value is not a string.
    /// </summary>
    internal static string GetTextResource20() {
        return GetResourceManager().GetString("uoGlassBreakIcon32GGRFullModeQualifier", resourceCulture);
    }
    
    /// <summary>
    /// A missing key gives null, which the cast passes through.
    /// </summary>
    internal static System.Drawing.Bitmap GetImageResource21() {
        object obj = GetResourceManager().GetObject("uoGlassBreakIcon32uioSupervisedQualifier", resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
    }
    
    /// <summary>
    /// Null when no fallback culture has the key.
    /// </summary>
    internal static string GetTextResource22() {
        return GetResourceManager().GetString("uoPinHoleIntruderTransmitter16BatteryCapacityQualifier", resourceCulture);
    }
    
    /// <summary>
    /// Throws InvalidOperationException when the value is not a string.
    /// </summary>
    internal static string GetTextResource23() {
        return GetResourceManager().GetString("uoPinHoleIntruderTransmitter16ForcedReplaceQualifier", resourceCulture);
    }
    
    /// <summary>
    /// Follows resourceCulture, or the current UI culture while that is null.
    /// </summary>
    internal static string GetTextResource24() {
        return GetResourceManager().GetString("uoPinHoleIntruderTransmitter16PreAlarmModeQualifier", resourceCulture);
    }
    
    /// <summary>
    /// Returns null rather than failing when the key is absent.
    /// </summary>
    internal static System.Drawing.Bitmap GetImageResource25() {
        object obj = GetResourceManager().GetObject("uoPinHoleIntruderTransmitter32BatteryCapacityQualifier", resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
    }
    
    /// <summary>
    /// The cast throws InvalidCastException for any non-Bitmap resource.
    /// </summary>
    internal static System.Drawing.Bitmap GetImageResource26() {
        object obj = GetResourceManager().GetObject("uoPinHoleIntruderTransmitter32ForcedReplaceQualifier", resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
    }
    
    /// <summary>
    /// Null for an absent key; other types fail the cast.
    /// </summary>
    internal static System.Drawing.Bitmap GetImageResource27() {
        object obj = GetResourceManager().GetObject("uoPinHoleIntruderTransmitter32PreAlarmModeQualifier", resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
    }
    
    /// <summary>
    /// Fetched with GetObject and cast, so a string under this key throws.
    /// </summary>
    internal static System.Drawing.Bitmap GetImageResource28() {
        object obj = GetResourceManager().GetObject("uoInfraredBeamSensorMediumSupervisionQualifier", resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
    }
    
    /// <summary>
    /// Null when the key is missing for every fallback culture.
    /// </summary>
    internal static string GetTextResource29() {
        return GetResourceManager().GetString("uoInfraredBeamSensorMediumBBDetectionModeQualifier", resourceCulture);
    }
    
    /// <summary>
    /// Each call goes through GetResourceManager, which creates the manager if needed.
    /// </summary>
    internal static string GetTextResource30() {
        return GetResourceManager().GetString("uoInfraredBeamSensorMediumStandardDetectionModeQualifier", resourceCulture);
    }
    
    /// <summary>
    /// Returns null for a missing key.
    /// </summary>
    internal static string GetTextResource31() {
        return GetResourceManager().GetString("uoInfraredBeamSensorMediumNightModeQualifier", resourceCulture);
    }
    
    /// <summary>
    /// Non-string content under this key throws InvalidOperationException.
    /// </summary>
    internal static string GetTextResource32() {
        return GetResourceManager().GetString("uoInfraredBeamSensorMediumBeamConfigurationQualifier", resourceCulture);
    }
    
    /// <summary>
    /// Distinct from the _1 key read by GetTextResource34.
    /// </summary>
    internal static string GetTextResource33() {
        return GetResourceManager().GetString("uoInfraredBeamSensorMediumSnowInterferenceQualifier", resourceCulture);
    }
    
    /// <summary>
    /// The _1 variant; its text can differ from GetTextResource33.
    /// </summary>
    internal static string GetTextResource34() {
        return GetResourceManager().GetString("uoInfraredBeamSensorMediumSnowInterferenceQualifier_1", resourceCulture);
    }
    
    /// <summary>
    /// Uses the culture chosen by the last SetResourceCulture call.
    /// </summary>
    internal static string GetTextResource35() {
        return GetResourceManager().GetString("uoInfraredBeamSensorMediumSwingGateQualifier", resourceCulture);
    }
    
    /// <summary>
    /// Null when no culture in the chain defines the key.
    /// </summary>
    internal static string GetTextResource36() {
        return GetResourceManager().GetString("uoInfraredBeamSensorMediumAntiMaskDetectionQualifier", resourceCulture);
    }
    
    /// <summary>
    /// Looked up afresh on every call.
    /// </summary>
    internal static string GetTextResource37() {
        return GetResourceManager().GetString("uoInfraredBeamSensorMediumDetectionAreaQualifier", resourceCulture);
    }
    
    /// <summary>
    /// Throws if the stored value is not a string.
    /// </summary>
    internal static string GetTextResource38() {
        return GetResourceManager().GetString("uoInfraredBeamSensorMediumDetectionSpeedQualifier", resourceCulture);
    }
    
    /// <summary>
    /// Returns null for an absent key.
    /// </summary>
    internal static string GetTextResource39() {
        return GetResourceManager().GetString("uoInfraredBeamSensorLongDetectionModeQualifier", resourceCulture);
    }
    
    /// <summary>
    /// Follows resourceCulture at the moment of the call.
    /// </summary>
    internal static string GetTextResource40() {
        return GetResourceManager().GetString("uoInfraredBeamSensorLongDiversityQualifier", resourceCulture);
    }
    
    /// <summary>
    /// Null when the key is missing in every fallback culture.
    /// </summary>
    internal static string GetTextResource41() {
        return GetResourceManager().GetString("uoInfraredBeamSensorActiveInfraredPIDQualifier", resourceCulture);
    }
    
    /// <summary>
    /// Non-string values make GetString throw InvalidOperationException.
    /// </summary>
    internal static string GetTextResource42() {
        return GetResourceManager().GetString("uoInfraredBeamSensorActiveInfraredDetectionAreaQualifier", resourceCulture);
    }
    
    /// <summary>
    /// Looked up on each call through the lazily created manager.
    /// </summary>
    internal static string GetTextResource43() {
        return GetResourceManager().GetString("uoInfraredBeamSensorActiveInfraredDetectionSpeedQualifier", resourceCulture);
    }
    
    /// <summary>
    /// Returns null for a missing key.
    /// </summary>
    internal static string GetTextResource44() {
        return GetResourceManager().GetString("uoInfraredBeamSensorMediumBlueSupervisionQualifier", resourceCulture);
    }
    
    /// <summary>
    /// The culture comes from resourceCulture, or the UI culture when that is null.
    /// </summary>
    internal static string GetTextResource45() {
        return GetResourceManager().GetString("uoInfraredBeamSensorMediumBlueIcon16AntiMaskDetectionQualifier", resourceCulture);
    }
    
    /// <summary>
    /// Distinct from the _1 key read by GetTextResource47.
    /// </summary>
    internal static string GetTextResource46() {
        return GetResourceManager().GetString("uoInfraredBeamSensorLongSupervisionQualifier", resourceCulture);
    }
    
    /// <summary>
    /// The _1 variant; its text can differ from GetTextResource46.
    /// </summary>
    internal static string GetTextResource47() {
        return GetResourceManager().GetString("uoInfraredBeamSensorLongSupervisionQualifier_1", resourceCulture);
    }
    
    /// <summary>
    /// Distinct from the _1 key read by GetTextResource49.
    /// </summary>
    internal static string GetTextResource48() {
        return GetResourceManager().GetString("uoInfraredBeamSensorActiveInfraredNightRestrictedQualifier", resourceCulture);
    }
    
    /// <summary>
    /// The _1 variant; its text can differ from GetTextResource48.
    /// </summary>
    internal static string GetTextResource49() {
        return GetResourceManager().GetString("uoInfraredBeamSensorActiveInfraredNightRestrictedQualifier_1", resourceCulture);
    }
    
    /// <summary>
    /// Null when the key is absent for every fallback culture.
    /// </summary>
    internal static string GetTextResource50() {
        return GetResourceManager().GetString("uoInfraredBeamSensorMediumBlueDetectionModeQualifier", resourceCulture);
    }
    
    /// <summary>
    /// A missing key gives null; non-Bitmap values throw at the cast.
    /// </summary>
    internal static System.Drawing.Bitmap GetImageResource51() {
        object obj = GetResourceManager().GetObject("uoInfraredBeamSensorMediumBlueBeamConfigurationQualifier", resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
    }
    
    /// <summary>
    /// Throws InvalidOperationException if the value is not a string.
    /// </summary>
    internal static string GetTextResource52() {
        return GetResourceManager().GetString("uoInfraredBeamSensorMediumBlueSnowInterferenceQualifier", resourceCulture);
    }
    
    /// <summary>
    /// Returns null for a missing key.
    /// </summary>
    internal static string GetTextResource53() {
        return GetResourceManager().GetString("uoDualTechDetectorDTChannelsQualifier", resourceCulture);
    }
    
    /// <summary>
    /// Distinct from the _1 key read by GetTextResource55.
    /// </summary>
    internal static string GetTextResource54() {
        return GetResourceManager().GetString("uoDualTechDetectorSpeedSensitivityQualifier", resourceCulture);
    }
    
    /// <summary>
    /// The _1 variant; its text can differ from GetTextResource54.
    /// </summary>
    internal static string GetTextResource55() {
        return GetResourceManager().GetString("uoDualTechDetectorSpeedSensitivityQualifier_1", resourceCulture);
    }
    
    /// <summary>
    /// Follows the culture set through SetResourceCulture.
    /// </summary>
    internal static string GetTextResource56() {
        return GetResourceManager().GetString("uoDualTechDetectorPIRDetectionModeQualifier", resourceCulture);
    }
    
    /// <summary>
    /// Null when no culture in the chain defines the key.
    /// </summary>
    internal static string GetTextResource57() {
        return GetResourceManager().GetString("uoDualTechDetectorDTDiversityQualifier", resourceCulture);
    }
    
    /// <summary>
    /// The cast fails with InvalidCastException unless a Bitmap is stored.
    /// </summary>
    internal static System.Drawing.Bitmap GetImageResource58() {
        object obj = GetResourceManager().GetObject("uoDualTechDetectorPIRAreaCoverageBlockPatternQualifier", resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
    }
    
    /// <summary>
    /// Returns null when the key is missing.
    /// </summary>
    internal static System.Drawing.Bitmap GetImageResource59() {
        object obj = GetResourceManager().GetObject("uoDualTechDetectorPIRAreaCoverageNormalPatternQualifier", resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
    }
    
    /// <summary>
    /// Non-Bitmap objects under this key throw at the cast.
    /// </summary>
    internal static System.Drawing.Bitmap GetImageResource60() {
        object obj = GetResourceManager().GetObject("uoDualTechDetectorPIRAreaCoverageLongRangePatternQualifier", resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
    }
    
    /// <summary>
    /// Looked up afresh through the shared manager on each call.
    /// </summary>
    internal static string GetTextResource61() {
        return GetResourceManager().GetString("uoDualTechDetectorASBFullModeQualifier", resourceCulture);
    }
    
    /// <summary>
    /// Null for a missing key; other types fail the cast.
    /// </summary>
    internal static System.Drawing.Bitmap GetImageResource62() {
        object obj = GetResourceManager().GetObject("uoDualTechDetectorASBANASBQualifier", resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
    }
    
    /// <summary>
    /// Throws if this key holds a non-string value.
    /// </summary>
    internal static string GetTextResource63() {
        return GetResourceManager().GetString("uoDualTechDetectorASBPixelSoundQualifier", resourceCulture);
    }
    
    /// <summary>
    /// Returns null for an absent key.
    /// </summary>
    internal static string GetTextResource64() {
        return GetResourceManager().GetString("uoPIRDigitalMotionIcon16SensitivityQualifier", resourceCulture);
    }
    
    /// <summary>
    /// Follows resourceCulture at call time.
    /// </summary>
    internal static string GetTextResource65() {
        return GetResourceManager().GetString("uoPIRDigitalMotionIcon16SwingGateQualifier", resourceCulture);
    }
    
    /// <summary>
    /// Null when the key is missing for every fallback culture.
    /// </summary>
    internal static string GetTextResource66() {
        return GetResourceManager().GetString("uoPIRDigitalMotionIcon16DetectionModeQualifier", resourceCulture);
    }
    
    /// <summary>
    /// A missing key gives null; a non-Bitmap throws InvalidCastException.
    /// </summary>
    internal static System.Drawing.Bitmap GetImageResource67() {
        object obj = GetResourceManager().GetObject("uoPIRDigitalMotionIcon32SensitivityQualifier", resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
    }
    
    /// <summary>
    /// Read with GetString, which throws if the stored value is not a string.
    /// </summary>
    internal static string GetTextResource68() {
        return GetResourceManager().GetString("uoPIRDigitalMotionIcon32SwingGateQualifier", resourceCulture);
    }
    
    /// <summary>
    /// Returns null when no fallback culture has the key.
    /// </summary>
    internal static System.Drawing.Bitmap GetImageResource69() {
        object obj = GetResourceManager().GetObject("uoDualTechDetectorDTIcon32Qualifier", resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
    }
    
    /// <summary>
    /// Null for a missing key; non-string values throw.
    /// </summary>
    internal static string GetTextResource70() {
        return GetResourceManager().GetString("uoASpeedAwareMotionDetectorPixelSoundQualifier", resourceCulture);
    }
}
