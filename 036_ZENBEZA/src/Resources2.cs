[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
[System.Diagnostics.DebuggerNonUserCodeAttribute()]
internal sealed class Resources2 {
  private static System.Resources.ResourceManager resourceManager;

  private static System.Globalization.CultureInfo resourceCulture;

  internal Resources2() : base() { }

  internal static System.Resources.ResourceManager GetResourceManager() {
    if ((Resources2.resourceManager == null)) {
      Resources2.resourceManager = new global::System.Resources.ResourceManager("NewControlConfigurator.CtrlPanel.DataObjects.Controls.CTRLRennoria", typeof(Resources2).Assembly);
    }
    return Resources2.resourceManager;
  }

  internal static System.Globalization.CultureInfo GetCulture() {
    return Resources2.resourceCulture;
  }

  internal static void SetCulture(System.Globalization.CultureInfo culture) {
    Resources2.resourceCulture = culture;
  }

  internal static System.Drawing.Bitmap GetBitmap1() {
    object obj = Resources2.GetResourceManager().GetObject("_1_AC_PWR_removebg_preview", Resources2.resourceCulture);
    return ((System.Drawing.Bitmap)(obj));
  }

  internal static string GetLocalizedText1() {
    return Resources2.GetResourceManager().GetString("ACFeld", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText2() {
    return Resources2.GetResourceManager().GetString("ACFeld_ImgLocation", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText3() {
    return Resources2.GetResourceManager().GetString("ACFeld_ImgSize", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText4() {
    return Resources2.GetResourceManager().GetString("ACFieldText", Resources2.resourceCulture);
  }

  internal static System.Drawing.Bitmap GetBitmap2() {
    object obj = Resources2.GetResourceManager().GetObject("ARDUINO-PINOUT-UNO", Resources2.resourceCulture);
    return ((System.Drawing.Bitmap)(obj));
  }

  internal static string GetLocalizedText5() {
    return Resources2.GetResourceManager().GetString("ArduinoPinout", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText6() {
    return Resources2.GetResourceManager().GetString("AutoLoss", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText7() {
    return Resources2.GetResourceManager().GetString("AutoLoss_ImgLocation", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText8() {
    return Resources2.GetResourceManager().GetString("AutoRestore", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText9() {
    return Resources2.GetResourceManager().GetString("AutoRestore_ImgLocation", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText10() {
    return Resources2.GetResourceManager().GetString("AutoRestore_ImgSize", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText11() {
    return Resources2.GetResourceManager().GetString("AuxFld", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText12() {
    return Resources2.GetResourceManager().GetString("BatteryCapacity", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText13() {
    return Resources2.GetResourceManager().GetString("BatteryCapacity_ImgLocation", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText14() {
    return Resources2.GetResourceManager().GetString("BatteryDisconn", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText15() {
    return Resources2.GetResourceManager().GetString("BatteryDisconn_ImgLocation", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText16() {
    return Resources2.GetResourceManager().GetString("BatteryLoss", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText17() {
    return Resources2.GetResourceManager().GetString("BatteryLoss_ImgLocation", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText18() {
    return Resources2.GetResourceManager().GetString("BatteryLow", Resources2.resourceCulture);
  }

  internal static System.Drawing.Bitmap GetBitmap3() {
    object obj = Resources2.GetResourceManager().GetObject("BatteryLow_ImgLocation", Resources2.resourceCulture);
    return ((System.Drawing.Bitmap)(obj));
  }

  internal static string GetLocalizedText19() {
    return Resources2.GetResourceManager().GetString("BatteryLow_ImgSize", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText20() {
    return Resources2.GetResourceManager().GetString("BatteryOvercharged", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText21() {
    return Resources2.GetResourceManager().GetString("BatteryOvercharged_ImgLocation", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText22() {
    return Resources2.GetResourceManager().GetString("BatteryTestRes", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText23() {
    return Resources2.GetResourceManager().GetString("BatteryTestRes_ImgLocation", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText24() {
    return Resources2.GetResourceManager().GetString("BatteryUndercharged", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText25() {
    return Resources2.GetResourceManager().GetString("BatteryUndercharged_ImgLocation", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText26() {
    return Resources2.GetResourceManager().GetString("BatteryVolt", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText27() {
    return Resources2.GetResourceManager().GetString("BatteryVolt_ImgLocation", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText28() {
    return Resources2.GetResourceManager().GetString("Buzzer", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText29() {
    return Resources2.GetResourceManager().GetString("BzDisOut", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText30() {
    return Resources2.GetResourceManager().GetString("BzDisOut_ImgLocation", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText31() {
    return Resources2.GetResourceManager().GetString("BzDisOut_ImgSize", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText32() {
    return Resources2.GetResourceManager().GetString("BzDisOut_Offset", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText33() {
    return Resources2.GetResourceManager().GetString("Buzzer_ImgLocation", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText34() {
    return Resources2.GetResourceManager().GetString("CBit_SwTh1", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText35() {
    return Resources2.GetResourceManager().GetString("CBit_SwTh1_ImgLocation", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText36() {
    return Resources2.GetResourceManager().GetString("CBit_SwTh1_ImgSize", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText37() {
    return Resources2.GetResourceManager().GetString("CBit_SwTh2", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText38() {
    return Resources2.GetResourceManager().GetString("CBit_SwTh2_ImgLocation", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText39() {
    return Resources2.GetResourceManager().GetString("CBit_SwTh2_ImgSize", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText40() {
    return Resources2.GetResourceManager().GetString("Cbit_SwTh3", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText41() {
    return Resources2.GetResourceManager().GetString("CBit_SwTh3_ImgLocation", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText42() {
    return Resources2.GetResourceManager().GetString("CBit_SwTh3_ImgSize", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText43() {
    return Resources2.GetResourceManager().GetString("CBit_SwTh4", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText44() {
    return Resources2.GetResourceManager().GetString("CBit_SwTh4_ImgLocation", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText45() {
    return Resources2.GetResourceManager().GetString("CBit_SwTh4_ImgSize", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText46() {
    return Resources2.GetResourceManager().GetString("CtrlName", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText47() {
    return Resources2.GetResourceManager().GetString("Current", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText48() {
    return Resources2.GetResourceManager().GetString("Current_ImageLocation", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText49() {
    return Resources2.GetResourceManager().GetString("Current_ImageSize", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText50() {
    return Resources2.GetResourceManager().GetString("Current_Offset", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText51() {
    return Resources2.GetResourceManager().GetString("Devices", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText52() {
    return Resources2.GetResourceManager().GetString("DirectSocketIPAddress_Label_ImgLocation", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText53() {
    return Resources2.GetResourceManager().GetString("DisconnectedOutput_ImgLocation", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText54() {
    return Resources2.GetResourceManager().GetString("DisconnectedOutput_ImgSize", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText55() {
    return Resources2.GetResourceManager().GetString("DisconnectedOutput_Offset", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText56() {
    return Resources2.GetResourceManager().GetString("DisconnectedOutput_Orientation", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText57() {
    return Resources2.GetResourceManager().GetString("DisconnOut", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText58() {
    return Resources2.GetResourceManager().GetString("DisconnOut_ImgLocation", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText59() {
    return Resources2.GetResourceManager().GetString("DisconnOut_ImgSize", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText60() {
    return Resources2.GetResourceManager().GetString("DisconnOut_Offset", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText61() {
    return Resources2.GetResourceManager().GetString("DisconnOut_Orientation", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText62() {
    return Resources2.GetResourceManager().GetString("DisConnOutFailure", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText63() {
    return Resources2.GetResourceManager().GetString("DisConnOutFailure_ImgLocation", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText64() {
    return Resources2.GetResourceManager().GetString("DoorOpen", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText65() {
    return Resources2.GetResourceManager().GetString("DoorOpen_ImgLocation", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText66() {
    return Resources2.GetResourceManager().GetString("Drains", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText67() {
    return Resources2.GetResourceManager().GetString("DsiChannelsConfiguration_Subtitle", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText68() {
    return Resources2.GetResourceManager().GetString("dravofen_logo_black_noBg", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText69() {
    return Resources2.GetResourceManager().GetString("GnFld", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText70() {
    return Resources2.GetResourceManager().GetString("GnFld_ImgLocation", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText71() {
    return Resources2.GetResourceManager().GetString("g总显示板", Resources2.resourceCulture);
  }

  internal static System.Drawing.Bitmap GetBitmap4() {
    object obj = Resources2.GetResourceManager().GetObject("gLCM1602A", Resources2.resourceCulture);
    return ((System.Drawing.Bitmap)(obj));
  }

  internal static string GetLocalizedText72() {
    return Resources2.GetResourceManager().GetString("GroundFault", Resources2.resourceCulture);
  }

  internal static System.Drawing.Bitmap GetBitmap5() {
    object obj = Resources2.GetResourceManager().GetObject("image01", Resources2.resourceCulture);
    return ((System.Drawing.Bitmap)(obj));
  }

  internal static System.Drawing.Bitmap GetBitmap6() {
    object obj = Resources2.GetResourceManager().GetObject("UI-device-images1", Resources2.resourceCulture);
    return ((System.Drawing.Bitmap)(obj));
  }

  internal static string GetLocalizedText73() {
    return Resources2.GetResourceManager().GetString("power-icon", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText74() {
    return Resources2.GetResourceManager().GetString("power-icon_ImgLocation", Resources2.resourceCulture);
  }

  internal static string GetLocalizedText75() {
    return Resources2.GetResourceManager().GetString("power-icon_ImgSize", Resources2.resourceCulture);
  }
}
