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

  internal static string GetACFeld() {
    return Resources2.GetResourceManager().GetString("ACFeld", Resources2.resourceCulture);
  }

  internal static string GetACFeld_ImgLocation() {
    return Resources2.GetResourceManager().GetString("ACFeld_ImgLocation", Resources2.resourceCulture);
  }

  internal static string GetACFeld_ImgSize() {
    return Resources2.GetResourceManager().GetString("ACFeld_ImgSize", Resources2.resourceCulture);
  }

  internal static string GetACFieldText() {
    return Resources2.GetResourceManager().GetString("ACFieldText", Resources2.resourceCulture);
  }

  internal static System.Drawing.Bitmap GetBitmap2() {
    object obj = Resources2.GetResourceManager().GetObject("ARDUINO-PINOUT-UNO", Resources2.resourceCulture);
    return ((System.Drawing.Bitmap)(obj));
  }

  internal static string GetArduinoPinout() {
    return Resources2.GetResourceManager().GetString("ArduinoPinout", Resources2.resourceCulture);
  }

  internal static string GetAutoLoss() {
    return Resources2.GetResourceManager().GetString("AutoLoss", Resources2.resourceCulture);
  }

  internal static string GetAutoLoss_ImgLocation() {
    return Resources2.GetResourceManager().GetString("AutoLoss_ImgLocation", Resources2.resourceCulture);
  }

  internal static string GetAutoRestore() {
    return Resources2.GetResourceManager().GetString("AutoRestore", Resources2.resourceCulture);
  }

  internal static string GetAutoRestore_ImgLocation() {
    return Resources2.GetResourceManager().GetString("AutoRestore_ImgLocation", Resources2.resourceCulture);
  }

  internal static string GetAutoRestore_ImgSize() {
    return Resources2.GetResourceManager().GetString("AutoRestore_ImgSize", Resources2.resourceCulture);
  }

  internal static string GetAuxFld() {
    return Resources2.GetResourceManager().GetString("AuxFld", Resources2.resourceCulture);
  }

  internal static string GetBatteryCapacity() {
    return Resources2.GetResourceManager().GetString("BatteryCapacity", Resources2.resourceCulture);
  }

  internal static string GetBatteryCapacity_ImgLocation() {
    return Resources2.GetResourceManager().GetString("BatteryCapacity_ImgLocation", Resources2.resourceCulture);
  }

  internal static string GetBatteryDisconn() {
    return Resources2.GetResourceManager().GetString("BatteryDisconn", Resources2.resourceCulture);
  }

  internal static string GetBatteryDisconn_ImgLocation() {
    return Resources2.GetResourceManager().GetString("BatteryDisconn_ImgLocation", Resources2.resourceCulture);
  }

  internal static string GetBatteryLoss() {
    return Resources2.GetResourceManager().GetString("BatteryLoss", Resources2.resourceCulture);
  }

  internal static string GetBatteryLoss_ImgLocation() {
    return Resources2.GetResourceManager().GetString("BatteryLoss_ImgLocation", Resources2.resourceCulture);
  }

  internal static string GetBatteryLow() {
    return Resources2.GetResourceManager().GetString("BatteryLow", Resources2.resourceCulture);
  }

  internal static System.Drawing.Bitmap GetBitmap3() {
    object obj = Resources2.GetResourceManager().GetObject("BatteryLow_ImgLocation", Resources2.resourceCulture);
    return ((System.Drawing.Bitmap)(obj));
  }

  internal static string GetBatteryLow_ImgSize() {
    return Resources2.GetResourceManager().GetString("BatteryLow_ImgSize", Resources2.resourceCulture);
  }

  internal static string GetBatteryOvercharged() {
    return Resources2.GetResourceManager().GetString("BatteryOvercharged", Resources2.resourceCulture);
  }

  internal static string GetBatteryOvercharged_ImgLocation() {
    return Resources2.GetResourceManager().GetString("BatteryOvercharged_ImgLocation", Resources2.resourceCulture);
  }

  internal static string GetBatteryTestRes() {
    return Resources2.GetResourceManager().GetString("BatteryTestRes", Resources2.resourceCulture);
  }

  internal static string GetBatteryTestRes_ImgLocation() {
    return Resources2.GetResourceManager().GetString("BatteryTestRes_ImgLocation", Resources2.resourceCulture);
  }

  internal static string GetBatteryUndercharged() {
    return Resources2.GetResourceManager().GetString("BatteryUndercharged", Resources2.resourceCulture);
  }

  internal static string GetBatteryUndercharged_ImgLocation() {
    return Resources2.GetResourceManager().GetString("BatteryUndercharged_ImgLocation", Resources2.resourceCulture);
  }

  internal static string GetBatteryVolt() {
    return Resources2.GetResourceManager().GetString("BatteryVolt", Resources2.resourceCulture);
  }

  internal static string GetBatteryVolt_ImgLocation() {
    return Resources2.GetResourceManager().GetString("BatteryVolt_ImgLocation", Resources2.resourceCulture);
  }

  internal static string GetBuzzer() {
    return Resources2.GetResourceManager().GetString("Buzzer", Resources2.resourceCulture);
  }

  internal static string GetBzDisOut() {
    return Resources2.GetResourceManager().GetString("BzDisOut", Resources2.resourceCulture);
  }

  internal static string GetBzDisOut_ImgLocation() {
    return Resources2.GetResourceManager().GetString("BzDisOut_ImgLocation", Resources2.resourceCulture);
  }

  internal static string GetBzDisOut_ImgSize() {
    return Resources2.GetResourceManager().GetString("BzDisOut_ImgSize", Resources2.resourceCulture);
  }

  internal static string GetBzDisOut_Offset() {
    return Resources2.GetResourceManager().GetString("BzDisOut_Offset", Resources2.resourceCulture);
  }

  internal static string GetBuzzer_ImgLocation() {
    return Resources2.GetResourceManager().GetString("Buzzer_ImgLocation", Resources2.resourceCulture);
  }

  internal static string GetCBit_SwTh1() {
    return Resources2.GetResourceManager().GetString("CBit_SwTh1", Resources2.resourceCulture);
  }

  internal static string GetCBit_SwTh1_ImgLocation() {
    return Resources2.GetResourceManager().GetString("CBit_SwTh1_ImgLocation", Resources2.resourceCulture);
  }

  internal static string GetCBit_SwTh1_ImgSize() {
    return Resources2.GetResourceManager().GetString("CBit_SwTh1_ImgSize", Resources2.resourceCulture);
  }

  internal static string GetCBit_SwTh2() {
    return Resources2.GetResourceManager().GetString("CBit_SwTh2", Resources2.resourceCulture);
  }

  internal static string GetCBit_SwTh2_ImgLocation() {
    return Resources2.GetResourceManager().GetString("CBit_SwTh2_ImgLocation", Resources2.resourceCulture);
  }

  internal static string GetCBit_SwTh2_ImgSize() {
    return Resources2.GetResourceManager().GetString("CBit_SwTh2_ImgSize", Resources2.resourceCulture);
  }

  internal static string GetCbit_SwTh3() {
    return Resources2.GetResourceManager().GetString("Cbit_SwTh3", Resources2.resourceCulture);
  }

  internal static string GetCBit_SwTh3_ImgLocation() {
    return Resources2.GetResourceManager().GetString("CBit_SwTh3_ImgLocation", Resources2.resourceCulture);
  }

  internal static string GetCBit_SwTh3_ImgSize() {
    return Resources2.GetResourceManager().GetString("CBit_SwTh3_ImgSize", Resources2.resourceCulture);
  }

  internal static string GetCBit_SwTh4() {
    return Resources2.GetResourceManager().GetString("CBit_SwTh4", Resources2.resourceCulture);
  }

  internal static string GetCBit_SwTh4_ImgLocation() {
    return Resources2.GetResourceManager().GetString("CBit_SwTh4_ImgLocation", Resources2.resourceCulture);
  }

  internal static string GetCBit_SwTh4_ImgSize() {
    return Resources2.GetResourceManager().GetString("CBit_SwTh4_ImgSize", Resources2.resourceCulture);
  }

  internal static string GetCtrlName() {
    return Resources2.GetResourceManager().GetString("CtrlName", Resources2.resourceCulture);
  }

  internal static string GetCurrent() {
    return Resources2.GetResourceManager().GetString("Current", Resources2.resourceCulture);
  }

  internal static string GetCurrent_ImageLocation() {
    return Resources2.GetResourceManager().GetString("Current_ImageLocation", Resources2.resourceCulture);
  }

  internal static string GetCurrent_ImageSize() {
    return Resources2.GetResourceManager().GetString("Current_ImageSize", Resources2.resourceCulture);
  }

  internal static string GetCurrent_Offset() {
    return Resources2.GetResourceManager().GetString("Current_Offset", Resources2.resourceCulture);
  }

  internal static string GetDevices() {
    return Resources2.GetResourceManager().GetString("Devices", Resources2.resourceCulture);
  }

  internal static string GetDirectSocketIPAddress_Label_ImgLocation() {
    return Resources2.GetResourceManager().GetString("DirectSocketIPAddress_Label_ImgLocation", Resources2.resourceCulture);
  }

  internal static string GetDisconnectedOutput_ImgLocation() {
    return Resources2.GetResourceManager().GetString("DisconnectedOutput_ImgLocation", Resources2.resourceCulture);
  }

  internal static string GetDisconnectedOutput_ImgSize() {
    return Resources2.GetResourceManager().GetString("DisconnectedOutput_ImgSize", Resources2.resourceCulture);
  }

  internal static string GetDisconnectedOutput_Offset() {
    return Resources2.GetResourceManager().GetString("DisconnectedOutput_Offset", Resources2.resourceCulture);
  }

  internal static string GetDisconnectedOutput_Orientation() {
    return Resources2.GetResourceManager().GetString("DisconnectedOutput_Orientation", Resources2.resourceCulture);
  }

  internal static string GetDisconnOut() {
    return Resources2.GetResourceManager().GetString("DisconnOut", Resources2.resourceCulture);
  }

  internal static string GetDisconnOut_ImgLocation() {
    return Resources2.GetResourceManager().GetString("DisconnOut_ImgLocation", Resources2.resourceCulture);
  }

  internal static string GetDisconnOut_ImgSize() {
    return Resources2.GetResourceManager().GetString("DisconnOut_ImgSize", Resources2.resourceCulture);
  }

  internal static string GetDisconnOut_Offset() {
    return Resources2.GetResourceManager().GetString("DisconnOut_Offset", Resources2.resourceCulture);
  }

  internal static string GetDisconnOut_Orientation() {
    return Resources2.GetResourceManager().GetString("DisconnOut_Orientation", Resources2.resourceCulture);
  }

  internal static string GetDisConnOutFailure() {
    return Resources2.GetResourceManager().GetString("DisConnOutFailure", Resources2.resourceCulture);
  }

  internal static string GetDisConnOutFailure_ImgLocation() {
    return Resources2.GetResourceManager().GetString("DisConnOutFailure_ImgLocation", Resources2.resourceCulture);
  }

  internal static string GetDoorOpen() {
    return Resources2.GetResourceManager().GetString("DoorOpen", Resources2.resourceCulture);
  }

  internal static string GetDoorOpen_ImgLocation() {
    return Resources2.GetResourceManager().GetString("DoorOpen_ImgLocation", Resources2.resourceCulture);
  }

  internal static string GetDrains() {
    return Resources2.GetResourceManager().GetString("Drains", Resources2.resourceCulture);
  }

  internal static string GetDsiChannelsConfiguration_Subtitle() {
    return Resources2.GetResourceManager().GetString("DsiChannelsConfiguration_Subtitle", Resources2.resourceCulture);
  }

  internal static string GetDravofen_logo_black_noBg() {
    return Resources2.GetResourceManager().GetString("dravofen_logo_black_noBg", Resources2.resourceCulture);
  }

  internal static string GetGnFld() {
    return Resources2.GetResourceManager().GetString("GnFld", Resources2.resourceCulture);
  }

  internal static string GetGnFld_ImgLocation() {
    return Resources2.GetResourceManager().GetString("GnFld_ImgLocation", Resources2.resourceCulture);
  }

  internal static string GetG总显示板() {
    return Resources2.GetResourceManager().GetString("g总显示板", Resources2.resourceCulture);
  }

  internal static System.Drawing.Bitmap GetBitmap4() {
    object obj = Resources2.GetResourceManager().GetObject("gLCM1602A", Resources2.resourceCulture);
    return ((System.Drawing.Bitmap)(obj));
  }

  internal static string GetGroundFault() {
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

  internal static string GetPower_icon() {
    return Resources2.GetResourceManager().GetString("power-icon", Resources2.resourceCulture);
  }

  internal static string GetPower_icon_ImgLocation() {
    return Resources2.GetResourceManager().GetString("power-icon_ImgLocation", Resources2.resourceCulture);
  }

  internal static string GetPower_icon_ImgSize() {
    return Resources2.GetResourceManager().GetString("power-icon_ImgSize", Resources2.resourceCulture);
  }
}
