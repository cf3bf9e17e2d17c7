using System;
using System.Collections.Generic;
using System.Text;
using BraleNix.Config;

namespace BraleNix.Utilities
{
  /// <summary>
  /// Turns packed 64-bit event-log detail values into display text. The Make methods pack the same
  /// bit layouts that the decoders below read back.
  /// </summary>
  public static class EventLogUtils
  {
    /// <summary>
    /// Maps an event class to its device type. Area maps to ActionDev. Any class not listed returns
    /// -1, which is not a valid device, so callers must check for it.
    /// </summary>
    public static ATSDevices ClassID2ATSDevices(ClassID classId)
    {
      switch (classId)
      {
        case ClassID.Zone:
          return ATSDevices.ZonesDev;
        case ClassID.Area:
          return ATSDevices.ActionDev;
        case ClassID.RAS:
          return ATSDevices.RasDev;
        case ClassID.DGP:
          return ATSDevices.DgpDev;
        case ClassID.Panel:
          return ATSDevices.PanelDev;
        case ClassID.System:
          return ATSDevices.SystemDev;
        case ClassID.Door:
          return ATSDevices.DoorDev;
        case ClassID.CommPath:
          return ATSDevices.PathOptDev;
        case ClassID.Fob:
          return ATSDevices.FobDev;
        case ClassID.Reader:
          return ATSDevices.ReaderDev;
        default:
          return (ATSDevices)(-1);
      }
    }

    /// <summary>
    /// Puts gross in the upper 32 bits and pulse in the lower 32. A negative pulse sign-extends and
    /// overwrites the gross half, so both values are expected to be non-negative.
    /// </summary>
    public static long MakeShockSensorDetails(int gross, int pulse)
    {
      long gross64 = (long) gross;
      long pulse64 = (long) pulse;
      return ((gross64 << 32) | pulse64);
    }
    /// <summary>
    /// Same layout as the shock sensor details: sessionType in the high 32 bits and deviceIndex in
    /// the low 32.
    /// </summary>
    public static long MakeSessionDetails(int sessionType, int deviceIndex)
    {
      long sessionType64 = (long) sessionType;
      long deviceIndex64 = (long) deviceIndex;
      return ((sessionType64 << 32) | deviceIndex64);
    }
    /// <summary>
    /// Layout is pictureId in bits 48-63, src in bits 40-47 and srcId in bits 24-39, with bits 0-23
    /// left zero. GetPictureDetails reads these fields back with the same shifts and masks.
    /// </summary>
    public static long MakePictureDetails(int pictureId, int src, int srcId)
    {
      long pictureId64 = (long) pictureId;
      long src64 = (long) src;
      long srcId64 = (long) srcId;
      return ((pictureId64 << 48) | (src64 << 40) | (srcId64 << 24));
    }
    // Joined from EvteTix 016 (the log upload joined into 006 calls them).
        /// <summary>
        /// Combines the type and id of the reason why a set failed as well as the class of
        /// the object that caused the set failure -- this is the form used when the set failure
        /// is for a set area or impending set area -- 
        /// also serves for the area not ready and system set failed reasons
        /// </summary>
        /// <param name="setFailType">Type of the set fail.</param>
        /// <param name="setFailClass">The set fail class.</param>
        /// <param name="setFailId">The set fail id.</param>
        public static long MakeSetFailDetails(int setFailType, int setFailClass, int setFailId)
        {
            // Layout is type in bits 48 and up, class in bits 40-47 and id in bits 24-39. Type 1,
            // class 2, id 3 gives 0x0001020003000000.
            long setFailType64 = setFailType;
            long setFailClass64 = setFailClass;
            long setFailId64 = setFailId;
            // Nothing is masked, so a class above 0xFF or an id above 0xFFFF overlaps the field
            // above it.
            return (setFailType64 << 48) | (setFailClass64 << 40) | (setFailId64 << 24);
        }
        /// <summary>
        /// Combines the type of reason why a set failed -- this is the form used when the set failure
        /// reason contains just a type -- examples include Pressed exit and Exit open too long
        /// </summary>
        /// <param name="setFailType">Type of the set fail.</param>
        /// <returns></returns>
        public static long MakeSetFailDetailsTypeOnly(int setFailType)
        {           
            // Type-only set failures keep the type in the low bits, not at bit 48 as in the other
            // set fail forms.
            return setFailType;
        }
        /// <summary>
        /// Combines the type and other information for a set fail in which the device is not ready
        /// This is specialized for the zones not ready and system not ready reasons
        /// </summary>
        /// <param name="setFailType">Type of the set fail.</param>
        /// <param name="setFailAreaState">State of the set fail area.</param>
        public static long MakeSetFailAreaNotReadyDetails(int setFailType, long setFailAreaState)
        {
            long setFailType64 = setFailType;
            long setFailAreaState64 = setFailAreaState;
            // The area state goes in unshifted and unmasked, so any of its bits at 48 or above
            // merge with the type.
            return (setFailType64 << 48) | (setFailAreaState64);
        }

    /// <summary>
    /// Each field is cut to 16 bits so that no field spills into its neighbour. For example, reader
    /// 3, user 5, region 0 and lift 2 give 0x0003_0005_0000_0002.
    /// </summary>
    public static long MakeAccessReaderDetails(int readerId, int userId, int regionId, int liftId)
    {
      long readerId64 = (long) (readerId & 0xffff);
      long userId64 = (long) (userId & 0xffff);
      long regionId64 = (long) (regionId & 0xffff);
      long liftId64 = (long) (liftId & 0xffff);
      return ((readerId64 << 48) | (userId64 << 32) | (regionId64 << 16) | liftId64);
    }
    /// <summary>
    /// The decoder keeps only the low 16 bits of each half, so dl and source values above 0xFFFF
    /// show truncated.
    /// </summary>
    public static long MakeDialerLogDetails(int dl, int source)
    {
      long dl64 = (long) dl;
      long source64 = (long) source;
      return ((dl64 << 32) | source64);
    }

    /// <summary>
    /// Chooses how to show eventDetail from the event type number. Unknown types give an empty
    /// string. getDeviceDescription may be null, in which case only the numbered text is shown.
    /// </summary>
    public static string GetName(int eventType, long eventDetail, EventDetailsEnumTypes enumTypes, Func<ATSDevices, int, string> getDeviceDescription)
    {
      switch (eventType)
      {
        case 51:
        case 141:
          // Here the detail holds DateTime ticks. A value outside the DateTime tick range throws
          // ArgumentOutOfRangeException.
          DateTime time1 = new DateTime(eventDetail);
          return time1.ToString();

        case 146:
          return GetShockSensorTestTrigger(eventDetail);

        case 32:
        case 37:
          return GetEnumTypeDescripton(enumTypes.FuseType, eventDetail);

        case 82:
        case 87:
          return GetEnumTypeDescripton(enumTypes.TamperType, eventDetail);

        case 83:
        case 88:
        case 134:
        case 135:
          return GetEnumTypeDescripton(enumTypes.SirenType, eventDetail);

        case 80:
        case 144:
          return GetDeviceDescription(eventDetail, ATSDevices.CSDev, getDeviceDescription);

        // The high 32 bits hold the domain and the low 32 bits hold the device group.
        case 7:
          return GetDeviceDescription((ulong)eventDetail);

        case 122:
        case 123:
        case 124:
        case 204:
        case 301:
        case 302:
        case 309:
        case 310:
        case 311:
        case 312:
        case 313:
        case 314:
        case 315:
        case 316:
        case 317:
        case 318:
        case 319:
        case 320:
        case 372:
        case 373:
        case 384:
        case 385:
          return GetDeviceDescription(eventDetail, ATSDevices.UserDev, getDeviceDescription);

        case 116:
        case 117:
        case 277:
          // The high 32 bits select the device kind and the low 32 bits hold its number.
          return GetDeviceDescription((ulong)eventDetail, getDeviceDescription);

        //added to show picture id, picture source type, picture source id
        case 195:  //EVENT_LOG_CAPTURE_PHOTO_REQUEST
        case 196:
          return GetPictureDetails(enumTypes.PictureSourceType, eventDetail);

        case 205:
          return GetEnumTypeDescripton(enumTypes.CameraMode, eventDetail);
        case 208:
        case 79:
          return GetEnumTypeDescripton(enumTypes.FilterEventSources, eventDetail);

        case 245:
        case 246:
        case 247:
          return GetDialerLogDetails("DialerLogDetails_Dl", enumTypes.EventType, eventDetail);

        case 248:
        case 249:
          return GetDialerLogDetails("DialerLogDetails_Dlpwr", enumTypes.DlrLogPwrSource, eventDetail);
        case 220:
        case 221:
        case 252:
        case 253:
          return GetDialerLogDetails("DialerLogDetails_Dlchg", enumTypes.DlrLogChgSource, eventDetail);
        case 254:
          return GetDeviceDescription(eventDetail, ATSDevices.PCConnDev, getDeviceDescription);

        case 271:
          return GetReaderTamperStatus(eventDetail);

        case 282:
        case 303:
        case 304:
        case 305:
        case 306:
        case 321:
        case 364:
        case 365:
        case 366:
        case 367:
        case 368:
        case 369:
        case 370:
        case 371:
        case 374:
        case 375:
        case 376:
        case 377:
        case 379:
        case 380:
        case 381:
        case 382:
        case 383:
        case 386:
        case 389:
        case 390:
        case 441:
        case 442:
        case 461:
        case 462:
        case 463:
        case 479:
        case 480:
        case 481:
        case 482:
        case 483:
          // The detail is unpacked with the MakeAccessReaderDetails layout.
          return GetDeviceDescription(eventDetail, getDeviceDescription);

        case 363:
          return GetInactiveOutputsDescription(eventDetail);

        case 397: /* Smart License Restart */
        case 398: /* Smart License GW Path Restart */
        case 399: /* Smart License GW Module Restart */
        case 400: /* Smart License GW Channel Restart */
        case 401: /* Smart License GW FW Error Restart */
        case 402: /* Smart License GW PPP Restart */
        case 403: /* Smart License GW SW Error Restart */
        case 404: /* Smart License GW Comms Restart */
        case 405: /* Smart License GW Expander Err */
        case 406: /* Smart License GW Expander Fail */
        case 407: /* Smart License GW Path Comms Failure */
        case 408: /* Smart License Ethernet Expander Failure */
        case 409: /* Smart License Ethernet Fail */
        case 410: /* Smart License Ethernet Disconn */
        case 411: /* Smart License Ethernet Restart */
        case 413: /* Smart License GSM Unknown Status */
        case 414: /* Smart License GSM Registration Denied */
        case 415: /* Smart License GSM Searching */
        case 416: /* Smart License GSM Not Registered */
        case 417: /* Smart License GSM Roaming */
        case 418: /* Smart License GSM Unknown Network */
        case 419: /* Smart License GSM Weak Signal */
        case 420: /* Smart License GSM Low Comm Speed */
        case 421: /* Smart License GW Digi Missing */
        case 422: /* Smart License GW Missing */
        case 423: /* Smart License GW Ethernet Fail */
        case 424: /* Smart License GW GSM Fail */
        case 435: /* Smart License GSM Num Error */
        case 436: /* Smart License GSM Num Invalid */
        case 437: /* Smart License GSM Area Code Error */
        case 438: /* Smart License GSM Area Code Invalid */
        case 439: /* Smart License GSM Num Busy */
        case 440: /* Smart License GSM Num Disabled */
        case 450: /* Smart License GSM Voice No Service */
        case 451: /* Smart License GSM sim fail */
        case 456: /* Smart License Module Unknown Module Type */
        case 457: /* Smart License Module ECP Search */
        case 458: /* Smart License Module ECP Timeout */
        case 459: /* Smart License Module Unknown Data Error */
          return GetSmartLicenseDescription(eventDetail);

        case 391: /* SHDSL Unknown Error */
        case 392: /* SHDSL DSL Integrity Error */
        case 393: /* SHDSL No Peer */
        case 394: /* SHDSL Base Reconnect Notification */
        case 395: /* SHDSL Loop Change Notification */
        case 396: /* SHDSL Reach Detection Failure */
          return GetSHDSLDescription(eventDetail);

        case 476: /* IP103 Restart */
        case 477: /* IP103 Restart Err */
        case 478: /* IP103 Restart Failed */
          return GetIPRestartDescription(eventDetail);

        case 425: /* Smart License GW Path Redundancy Failure */
        case 426: /* Smart License Exchanger Redundancy Failure */
        case 444: /* Smart License IP Traffic Assistant No Mains */
        case 445: /* Smart License IP TA No Mains Failure*/
        case 448: /* Smart License IP TA No Mains  Supervision */
        case 449: /* Smart License IP TA No Mains Supervision Failure */
        case 452: /* Smart License GW TA Path Redundancy TA Failure */
        case 484: /* Smart License GW Path not found */
          return GetPathDescription(eventDetail);

        case 427: /* Smart License Ethernet Comms Failure */
        case 428: /* Smart License Fibre Comms Failure */
        case 429: /* Smart License LTE Comms Failure */
        case 430: /* Smart License VHF Comms Failure */
        case 433: /* Smart License Misconfiguration */
        case 434: /* Smart License IP Module Comm Fail */
        case 446: /* ISDN Path Digifone Comms Failure */
        case 447: /* IP Path Comms Failure */
          return GetPathUsedDescription(eventDetail);

        case 412: /* Smart License Input Change */
          return GetSmartLicenseInputChangeDescription(eventDetail);

        case 455:
        case 485:
          return GetSmartLicenseIRDescription(eventDetail);

        case 378:
          return GetGenericDeviceDescription(eventDetail);

        case 460:
        case 488: /*Send Keys Disabled*/
        case 489: /*Manual Keys Disabled*/
        case 490: /*Set IP Address Disabled*/
        case 491: /*Manual Telephone Disabled*/
        case 492: /*Factory Defaults Disabled*/
          return GetDeviceDescription(eventDetail, getDeviceDescription);

        case 501: /*Smart License Component No Configured*/
        case 502: /*Smart License Component No Connected*/
          return GetSmartLicenseComponentNoDescription(eventDetail);

        case 503: /*Reader Tamper Mismatch Result*/
        case 504: /*Reader Mask Mismatch Result*/
          return GetChecksumResultDescription(eventDetail);

        case 505: /*Required Reader Firmware Version*/
        case 506: /*Required Expander Firmware Version*/
          return GetFirmwareVersionDescription(eventDetail);

        default:
          //unknown event id.
          return string.Empty;
      }
    }

    /// <summary>
    /// Returns the trigger description of a shock sensor test event
    /// </summary>
    /// <param name="eventDetail">Event detail from event that has 146 event id</param>
    /// <returns>Returns the gross or pulse trigger text, or an empty string</returns>
    private static string GetShockSensorTestTrigger(long eventDetail)
    {
      // Only 1 (gross) and 2 (pulse) have text. Any other value gives an empty string.
      if (eventDetail == 1)
        return CultureResources.GetString("ShockSensorTestTriggerGross");
      if (eventDetail == 2)
        return CultureResources.GetString("ShockSensorTestTriggerPulse");
      return string.Empty;
    }
    private static string GetInactiveOutputsDescription(long inactiveOutputs)
    {
      return CultureResources.Format("InactiveOutputs", inactiveOutputs);
    }
    private static string GetReaderTamperStatus(long tamperStatus)
    {
      return CultureResources.Format("ReaderTamperStatus", tamperStatus);
    }

    private static string GetGenericDeviceDescription(long indx)
    {
      return CultureResources.Format("GenericDeviceDescription", indx);
    }

    private static string GetSmartLicenseDescription(long indx)
    {
      return CultureResources.Format("SmartLicenseDescription", indx);
    }

    private static string GetSHDSLDescription(long indx)
    {
      return CultureResources.Format("SHDSLDescription", indx);
    }

    private static string GetIPRestartDescription(long indx)
    {
      return CultureResources.Format("IPRestartDescription", indx);
    }

    private static string GetPathDescription(long indx)
    {
      return CultureResources.Format("PathDescription", indx);
    }

    private static string GetPathUsedDescription(long indx)
    {
      return CultureResources.Format("PathUsedDescription", indx);
    }

    private static string GetSmartLicenseInputChangeDescription(long indx)
    {
      return CultureResources.Format("SmartLicenseInputChangeDescription", indx);
    }

    private static string GetSmartLicenseIRDescription(long indx)
    {
      return CultureResources.Format("SmartLicenseIRDescription", indx);
    }

    private static string GetSmartLicenseComponentNoDescription (long indx)
    {
      return CultureResources.Format("SmartLicenseCompNoConfigured", indx);
    }

    private static string GetChecksumResultDescription (long indx)
    {
      return CultureResources.Format("ChecksumResultStatus", indx);
    }

    private static string GetFirmwareVersionDescription(long indx)
    {
      return CultureResources.Format("FirmwareVersion", indx);
    }

    private static string GetDialerLogDetails(string format, Type enumType, long details)
    {
      // The high half holds dl and the low half holds the source. Each is masked to 16 bits.
      int dl = 0xffff & (int)(details >> 32);
      int source = 0xffff & (int)details;
      return CultureResources.Format(format, dl, GetEnumTypeDescripton(enumType, source));
    }

    /// <summary>
    /// Returns empty for zero or negative numbers and for device types not listed. The callback is
    /// skipped for numbers above int.MaxValue so the int cast cannot wrap.
    /// </summary>
    private static string GetDeviceDescription(long deviceNumber, ATSDevices deviceType, Func<ATSDevices, int, string> getDeviceDescription)
    {
      if (deviceNumber <= 0)
        return string.Empty;

      string format;
      switch (deviceType)
      {
        case ATSDevices.CSDev:
          format = "EventDetail_CSDev";
          break;
        case ATSDevices.UserDev:
          format = "EventDetail_UserDev";
          break;
        case ATSDevices.PCConnDev:
          format = "EventDetail_PCConnDev";
          break;
        case ATSDevices.ReaderDev:
          format = "EventDetail_ReaderDev";
          break;
        case ATSDevices.RegionDev:
          format = "EventDetail_RegionDev";
          break;
        case ATSDevices.RasDev:
          format = "EventDetail_RasDev";
          break;
        case ATSDevices.EUDC_LiftDev:
          format = "EventDetail_LiftDev";
          break;
        default:
          return string.Empty;
      }

      string name = getDeviceDescription != null && deviceNumber <= int.MaxValue ? getDeviceDescription(deviceType, (int)deviceNumber) : null;
      string text = CultureResources.Format(format, deviceNumber);
      if (!string.IsNullOrWhiteSpace(name))
        return string.Format("{0} - {1}", text, name);
      return text;
    }

    /// <summary>
    /// A field of zero means it is absent, so an all-zero detail gives an empty string.
    /// </summary>
    private static string GetDeviceDescription(long details, Func<ATSDevices, int, string> getDeviceDescription)
    {
      long readerId = (details >> 48) & 0xffff;
      long userId = (details >> 32) & 0xffff;
      long regionId = (details >> 16) & 0xffff;
      long liftId = details & 0xffff;

      List<string> parts = new List<string>(3);
      if (readerId > 0)
        parts.Add(GetDeviceDescription(readerId, ATSDevices.ReaderDev, getDeviceDescription));
      if (userId > 0)
        parts.Add(GetDeviceDescription(userId, ATSDevices.UserDev, getDeviceDescription));
      if (regionId > 0)
        parts.Add(GetDeviceDescription(regionId, ATSDevices.RegionDev, getDeviceDescription));
      if (liftId > 0)
        parts.Add(GetDeviceDescription(liftId, ATSDevices.EUDC_LiftDev, getDeviceDescription));

      return string.Join(", ", parts.ToArray());
    }

    private static string GetPictureDetails(Type enumType, long details)
    {
      // These shifts and masks mirror the layout written by MakePictureDetails.
      int pictureId = 0xffff & (int)(details >> 48);
      int source = 0xff & (int)(details >> 40);
      int sourceId = 0xffff & (int)(details >> 24);

      StringBuilder sb = new StringBuilder();
      sb.AppendFormat("{0} {1}", CultureResources.GetString("EncodeCommandUserAssignReason_Read"), pictureId);
      if (enumType != null && Enum.IsDefined(enumType, source))
        sb.Append(", ").AppendFormat(Enum.GetName(enumType, source), sourceId);

      return sb.ToString();
    }

    private static string GetDeviceDescription(ulong x)
    {
      return string.Format("{0} D{1} {2} G{3}", CultureResources.GetString("Domain"), x >> 32, CultureResources.GetString("device.group4"), (uint)x);
    }

    /// <summary>
    /// The value is checked as an int but looked up as a long. Values not defined in the enum show
    /// as the plain number.
    /// </summary>
    private static string GetEnumTypeDescripton(Type x, long y)
    {
      return Enum.IsDefined(x, (int)y) ? Enum.GetName(x, y) : y.ToString();
    }

    private static string GetDeviceDescription(ulong a, Func<ATSDevices, int, string> getDeviceDescription)
    {
      // The high 32 bits choose the device kind. Only kinds 1, 4 and 7 use the number in the low
      // 32 bits.
      int evDevNum = ((int)(a >> 32));
      int devNum = (int)(a & 0xffffffff);

      switch (evDevNum)
      {
        case 1:
        case 4:
        case 7:
          return GetDeviceDescription(devNum, ATSDevices.RasDev, getDeviceDescription);
        case 2: return CultureResources.GetString("CS_Device_Text");
        case 3: return CultureResources.GetString("User_Device_Text");
        case 5: return CultureResources.GetString("PathOpt_Device_Text");
        case 8: return CultureResources.GetString("ATS_PC_Conn");

        case 6:
        case 9:
          return string.Empty;
        default: return string.Empty;
      }
    }
  }
}
