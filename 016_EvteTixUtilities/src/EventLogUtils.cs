using System;
using System.Collections.Generic;
using System.Text;
using EvteTix.Config;

namespace EvteTix.Utilities
{
    /// <summary>
    /// An utilities class to aid in the decoding and display of event log entries
    /// </summary>
    public static class EventLogUtils
    {
        /// <summary>
        /// Converts an Event log ClassID to a <see cref="ATSDevices"/>.
        /// </summary>
        /// <param name="classId">The class id.</param>
        /// <remarks>
        /// Sometimes it is not possible to convert every atsClassID, though there may be a 
        /// <see cref="ATSDevices"/> member.  However, some devices in the event log don't have
        /// an equivalent atsClassID value (e.g. CSDev).
        /// </remarks>
        public static ATSDevices ClassID2ATSDevices(ClassID classId)
        {
            // Event log classes with no case here fall through to -1, which is not a named
            // ATSDevices member, so callers must check for it rather than assume a valid device.
            switch (classId)
            {
                case ClassID.Zone:
                    return ATSDevices.ZonesDev;
                case ClassID.Area:
                    // Area maps to ActionDev, not to an area device; keep this pairing if the enum
                    // is reordered.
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
        /// Combines the gross and pulse reading into a 64-bit value that can be
        /// entered into the last parameter of <see cref="DataStoreWrapper.WriteEventLog(int,int,int,long,DateTime)"/>
        /// </summary>
        /// <param name="gross">The gross reading.</param>
        /// <param name="pulse">The pulse reading.</param>
        /// <returns>A combination of the gross and pulse readings encoded into a single
        /// 64-bit value.</returns>
        public static long MakeShockSensorDetails(int gross, int pulse)
        {
            // Widening to long before shifting matters: an int shifted by 32 would wrap back onto
            // itself. Gross 2 and pulse 5 give 0x0000000200000005.
            long gross64 = gross;
            long pulse64 = pulse;

            // A negative pulse sign-extends and sets all of the upper 32 bits, so the OR then
            // hides the gross value.
            return (gross64 << 32) | pulse64;
        }
        /// <summary>
        /// Combines the session type and device index into a 64-bit value that can be
        /// entered into the last parameter of <see cref="DataStoreWrapper.WriteEventLog(int,int,int,long,DateTime)"/>
        /// </summary>
        /// <param name="sessionType">Type of the session.</param>
        /// <param name="deviceIndex">Index of the device.</param>
        /// <returns></returns>
        /// <remarks>
        /// <see cref="AtsTypes.SessionType"/> -- eventLog field 1, 1 byte see frmComPortsSetup.vb
        /// </remarks>
        public static long MakeSessionDetails(int sessionType, int deviceIndex)
        {
            // Widened for the same reason as the shock sensor values: session type sits in the
            // upper 32 bits and device index in the lower 32.
            long sessionType64 = sessionType;
            long deviceIndex64 = deviceIndex;

            return (sessionType64 << 32) | deviceIndex64;
        }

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
        /// Combines the picture id, the source type and the source id into a 64-bit value 
        /// used for a picture 
        /// </summary>
        /// <param name="pictureId">The id of the picture.</param>
        /// <param name="src">The source of the picture (which device picture is from).</param>
        /// <param name="srcId">The id of the source device in the panel.</param>
        public static long MakePictureDetails(int pictureId, int src, int srcId)
        {
            long pictureId64 = pictureId;
            long src64 = src;
            long srcId64 = srcId;
            // Same layout as the set fail details: picture id from bit 48, source from bit 40,
            // source id from bit 24. GetDeviceTypeEventDetailName reads it back with the same
            // shifts.
            return (pictureId64 << 48) | (src64 << 40) | (srcId64 << 24);
        }
        /// <summary>
        /// Combines the reader, user, and region ids that contributed to the Access Reader event 
        /// into a 64-bit value that can be entered into the last parameter of 
        /// <see cref="DataStoreWrapper.WriteEventLog(int,int,int,long,DateTime)"/>
        /// </summary>
        /// <param name="readerId">The reader id.</param>
        /// <param name="userId">The user id.</param>
        /// <param name="regionId">The region id.</param>
        /// <returns>8 bytes, bytes 1-2: reader id, bytes 3-4 user id, bytes 5-6 : region id, bytes 7-8 : group id</returns>
        public static long MakeAccessReaderDetails(int readerId, int userId, int regionId)
        {
            // Each id is masked to 16 bits so that it cannot spill into the next field. Bits 0-15
            // stay zero.
            long readerId64 = readerId & 0xFFFF;
            long userId64 = userId & 0xFFFF;
            long regionId64 = regionId & 0xFFFF;

            // Reader 1, user 2 and region 3 give 0x0001000200030000. GetReaderAccessName decodes
            // this same layout.
            return (readerId64 << 48) | (userId64 << 32) | (regionId64 << 16);
        }
        /// <summary>
        /// Makes the dialer log details.
        /// </summary>
        /// <remarks>
        /// 8 bytes, 
        /// Sample: 00 00 00 31 00 00 00 01 
        /// ------- -------- -------- --------
        /// 1-4      Dialer Log ID (0031)
        /// 5-6      Source ID (0001)
        /// 7        N/A
        /// 8        Event information
        /// </remarks>
        public static long MakeDialerLogDetails(int dl, int source)
        {
            // The dialer log id goes in the upper 32 bits and the source in the lower 32. Values
            // 0x31 and 1 give 0x0000003100000001, which matches the sample above.
            long dlValue = dl;
            long sourceValue = source;

            return (dlValue << 32) | sourceValue;
        }

        #region Given the type of border event from the Event Log, Get the Description
        /// <summary>
        /// Gets the name associated with this event log entry
        /// </summary>
        /// <param name="eventType">Type of the event.</param>
        /// <param name="eventDetail">The event detail.</param>
        /// <param name="enumTypes">The <see cref="EventDetailsEnumTypes"/> struct that contains
        /// definitions for various event details fields</param>
        /// <param name="getDeviceDescription">A function that converts a device index into a descriptive string</param>
        /// <returns></returns>
        public static string GetName(int eventType, long eventDetail, EventDetailsEnumTypes enumTypes, Func<ATSDevices, int, string> getDeviceDescription)
        {
            // The case numbers are event types from the log. The detail layout each case decodes
            // has to match the Make*Details method that wrote it.
            switch (eventType)
            {
                case 7:
                    // The cast to ulong makes the right shift logical, so a set high bit does not
                    // sign-extend into the class value.
                    return GetSetFailName((ulong)eventDetail);

                case 32:
                case 37:
                    return GetDefTypeEventDetailName(enumTypes.FuseType, eventDetail); 

                case 82: 
                case 87: 
                    return GetDefTypeEventDetailName(enumTypes.TamperType, eventDetail); 

                case 83: 
                case 88: 
                case 134: 
                case 135: 
                    return GetDefTypeEventDetailName(enumTypes.SirenType, eventDetail); 

                case 80:
                case 144:
                    return GetDeviceEventDetailName(eventDetail, ATSDevices.CSDev, getDeviceDescription);

                case 122: 
                case 123:
                case 204:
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
                    return GetDeviceEventDetailName(eventDetail, ATSDevices.UserDev, getDeviceDescription); 

                case 51:
                case 141: 
                    // For these events the detail holds DateTime ticks. A negative value, or one
                    // above DateTime.MaxValue.Ticks, throws ArgumentOutOfRangeException.
                    DateTime dt = new DateTime(eventDetail);
                    return dt.ToString();

                case 146: 
                    return GetDialerLogDetailName(eventDetail); 

                case 116:          
                case 117:           
                    // This calls the private ulong overload further down, not this method, because
                    // the cast changes which overload is chosen.
                    return GetName((ulong)eventDetail, getDeviceDescription); 

                case 195: 
                case 196: 
                    return GetDeviceTypeEventDetailName(enumTypes.PictureSourceType, eventDetail);

                case 205: 
                    return GetDefTypeEventDetailName(enumTypes.CameraMode, eventDetail);
                case 79: 
                case 208: 
                    return GetDefTypeEventDetailName(enumTypes.FilterEventSources, eventDetail);

                case 245:
                case 246:
                case 247:
                    // The lower 16 bits pick the enum name, and the bits from 32 to 47 are passed
                    // to the resource as a number.
                    return GetEnumEventDetailName("DialerLog", enumTypes.EventType, eventDetail);

                case 248:
                case 249:
                    return GetEnumEventDetailName("DialerLogPower", enumTypes.DlrLogPwrSource, eventDetail);

                case 220:
                case 221:
                case 252:
                case 253:
                    return GetEnumEventDetailName("DialerLogChange", enumTypes.DlrLogChgSource, eventDetail);

                case 271:
                    return GetDeviceEventDetailName(eventDetail);

                case 254:
                    return GetDeviceEventDetailName(eventDetail, ATSDevices.PCConnDev, getDeviceDescription);

                case 282:
                case 301:
                case 302:
                case 303:
                case 304:
                case 305:
                case 306:
                case 321:
                    return GetReaderAccessName(eventDetail, getDeviceDescription);

                case 363:
                    return GetInputOutputChangeName(eventDetail);

                case 368: 
                    return GetActiveFaultName(eventDetail, enumTypes.AreaState, enumTypes.SetFailReason, enumTypes.FilterEventSources);

                default:
                    // Event types not listed have no decoded detail and show an empty string.
                    return String.Empty;
            }
        }

        /// <summary>
        /// Gets the active fault name: it decodes the eventDetail into a description
        /// </summary>
        /// <param name="eventDetail">The event detail.</param>
        /// <param name="areaStateType">The enum type of the area state.</param>
        /// <param name="setFailReasonType">The enum type of the set fail reason.</param>
        /// <param name="eventSourceType">The enum type of the event source.</param>
        /// <returns>String representation of the <paramref name="eventDetail"/></returns>
        private static string GetActiveFaultName(long eventDetail, Type areaStateType, Type setFailReasonType, Type eventSourceType)
        {
            // The top 16 bits choose the layout. 0x1A and 0 are handled on their own, and every
            // other value is read as type and channel fields.
            int activeFaultMask = (int)(eventDetail >> 48) & 0xFFFF;

            if (activeFaultMask == 0x1A)
            {
                return CultureResources.Format("ActiveFaultInvalidChannel",
                    GetDefTypeEventDetailName(setFailReasonType, activeFaultMask),
                    GetDefTypeEventDetailName(areaStateType, (int)eventDetail));

            }
            else if (activeFaultMask == 0)
            {
                return CultureResources.Format("ActiveFaultType",
                    GetDefTypeEventDetailName(setFailReasonType, eventDetail));
            }
            else
            {
                // Same bit positions as MakePictureDetails and MakeSetFailDetails: the type is at
                // bit 40 and the channel at bit 24.
                int activeFaultType = (int)(eventDetail >> 40) & 0xFF;
                int activeFaultChannel = (int)(eventDetail >> 24) & 0xFFFF;

                return CultureResources.Format("ActiveFaultName",
                    GetDefTypeEventDetailName(setFailReasonType, activeFaultMask),
                    GetDefTypeEventDetailName(eventSourceType, activeFaultType),
                    activeFaultChannel);
            }
        }
        /// <summary>
        /// Formats the event detail into a String using a definition type
        /// </summary>
        /// <param name="x">The type to format with.</param>
        /// <param name="y">The event detail.</param>
        private static string GetDeviceTypeEventDetailName(Type x, long y)
        {
            // The next 2 bytes maybe a DeviceID, so don't display it.
            int deviceBits = (int) (y >> 48) & 0xFFFF;
            // The 5th byte is usually the event detail
            int eventDetail = (int) (y >> 40) & 0xFF;
            // The last 2 bytes is usually a number but now
            // can be used for description
            int lowerBytes = (int) (y >> 24) & 0xFFFF;

            // The device id is always shown, even when the enum lookup below finds nothing.
            StringBuilder sd = new StringBuilder();
            sd.AppendFormat("{0}:{1}", CultureResources.GetString("DeviceID"), deviceBits);
            // The enum name itself is used as the format string, so a name with no {0} placeholder
            // simply leaves out lowerBytes.
            if (x != null && Enum.IsDefined(x, eventDetail))
            {
                sd.Append(", ").AppendFormat(Enum.GetName(x, eventDetail), lowerBytes);
            }
            return sd.ToString();
        }
        /// <summary>
        /// Gets the set fail name from the upper and lower 4 bytes of the event detail.
        /// </summary>
        /// <param name="eventDetail">The event detail.</param>
        /// <returns></returns>
        private static string GetSetFailName(ulong eventDetail)
        {
            // The class is taken from the upper 32 bits and the id from the lower 32.
            return string.Format("{0}: {1}, {2}: {3}",
                CultureResources.GetString("SetFailClass"), eventDetail >> 32,
                CultureResources.GetString("SetFailId"), eventDetail & 0xFFFFFFFF);
        }
        /// <summary>
        /// Gets the name from an event detail that refers to a device
        /// </summary>
        /// <param name="eventDetail">The event detail.</param>
        private static string GetDeviceEventDetailName(long eventDetail)
        {
            return CultureResources.Format("DeviceEventDetail", eventDetail);
        }
        /// <summary>
        /// Gets the enum event detail name.
        /// </summary>
        /// <param name="resourceName">The resource used to format the name.</param>
        /// <param name="enumType">The enum type of the lower 2 bytes.</param>
        /// <param name="eventDetail">The event detail.</param>
        private static string GetEnumEventDetailName(string resourceName, Type enumType, long eventDetail)
        {
            // Only the bits from 32 to 47 and the bits from 0 to 15 are read. Anything else in the
            // detail is ignored.
            int upperValue = (int)(eventDetail >> 32) & 0xFFFF;
            int lowerValue = (int)eventDetail & 0xFFFF;

            return CultureResources.Format(resourceName, upperValue, GetDefTypeEventDetailName(enumType, lowerValue));
        }
        /// <summary>
        /// Gets the device event detail name.
        /// </summary>
        /// <param name="eventDetail">The first two bytes represent the reader ID, 
        /// bytes 3-4 represent the user ID, bytes 5-6 represent the region ID.</param>
        /// <param name="resolveDevice">A delegate which resolves a (device) ATSDevices and id to a string</param>
        private static string GetReaderAccessName(long eventDetail, Func<ATSDevices, int, string> resolveDevice)
        {
            // An id of zero in any field means that field is absent, and it is left out of the
            // joined text.
            long readerId = ((eventDetail >> 48) & 0xFFFF);
            long userId = ((eventDetail >> 32) & 0xFFFF);
            long regionId = ((eventDetail >> 16) & 0xFFFF);

            List<string> foundItems = new List<string>(3);

            if (readerId > 0) foundItems.Add(GetDeviceEventDetailName(readerId, ATSDevices.ReaderDev, resolveDevice));
            if (userId > 0)   foundItems.Add(GetDeviceEventDetailName(userId,   ATSDevices.UserDev,   resolveDevice));
            if (regionId > 0) foundItems.Add(GetDeviceEventDetailName(regionId, ATSDevices.RegionDev, resolveDevice));

            // If all three ids are zero, the result is an empty string.
            return string.Join(", ", foundItems.ToArray());
        }
        private static string GetDeviceEventDetailName(long eventDetail, ATSDevices atsDevice, Func<ATSDevices, int, string> resolveDevice)
        {
            // Zero or negative ids produce no text at all.
            if (eventDetail <= 0) return string.Empty;

            string resourceToUse;

            switch (atsDevice)
            {
                case ATSDevices.CSDev: resourceToUse = "CSDeviceEventDetail"; break; 
                case ATSDevices.UserDev: resourceToUse = "UserDeviceEventDetail"; break;
                case ATSDevices.PCConnDev: resourceToUse = "PCConnDeviceEventDetail"; break;
                case ATSDevices.ReaderDev: resourceToUse = "ReaderDeviceEventDetail"; break;
                case ATSDevices.RegionDev: resourceToUse = "RegionDeviceEventDetail"; break;
                case ATSDevices.RasDev: resourceToUse = "RASDeviceEventDetail"; break;

                // Device kinds without a resource string produce an empty result.
                default: return string.Empty;
            }

            // The resolver only runs when the value fits in an int, because it takes an int id.
            // Larger values show only the resource text.
            string idName = resolveDevice != null && eventDetail <= int.MaxValue ? resolveDevice(atsDevice, (int)eventDetail) : null;
            string deviceName = CultureResources.Format(resourceToUse, eventDetail);

            // When the resolver returns nothing or only whitespace, the plain resource text is
            // shown without brackets.
            return string.IsNullOrWhiteSpace(idName) ? deviceName : string.Format("{0} ({1})", deviceName, idName);
        }

        /// <summary>
        /// Gets the dgp event detail name.
        /// </summary>
        /// <param name="eventDetail">The event detail.</param>
        private static string GetDialerLogDetailName(long eventDetail)
        {
            switch (eventDetail)
            {
                case 1: return CultureResources.GetString("All");
                case 2: return CultureResources.GetString("None");
            }
            return string.Empty;
        }

        /// <summary>
        /// Gets the def type event detail name.
        /// </summary>
        /// <param name="defType">Type of the def.</param>
        /// <param name="eventDetail">The event detail.</param>
        private static string GetDefTypeEventDetailName(Type defType, long eventDetail)
        {
            // IsDefined checks only the low 32 bits after the int cast, but the number returned in
            // this branch is the full long.
            if (!Enum.IsDefined(defType, (int)eventDetail))
            {
                return eventDetail.ToString();
            }

            // Enum.GetName is given the long itself, so a name is found only when the enum's
            // underlying type accepts that value.
            return Enum.GetName(defType, eventDetail);
        }

        /// <summary>
        /// Gets the input output change name.
        /// </summary>
        private static string GetInputOutputChangeName(long eventDetail)
        {
            return CultureResources.Format("InputOutputChange", eventDetail);
        }
        #endregion

        /// <summary>
        /// The key in the upper 32 bits picks the source kind. Only keys 1 and 4 use the lower
        /// bits, as a RAS id.
        /// </summary>
        private static string GetName(ulong eventDetail, Func<ATSDevices, int, string> getDeviceDescription)
        {
            int key = (int)(eventDetail >> 32);
            int bytes = (int)(eventDetail & 0xFFFFFFFF);
            
            switch (key)
            {
                case 1:
                case 4:
                    return GetDeviceEventDetailName((long)bytes, ATSDevices.RasDev, getDeviceDescription);
                
                case 2:
                    return CultureResources.GetString("Keypad");
                
                case 3:
                    return CultureResources.GetString("Fob");
                
                case 5:
                    return CultureResources.GetString("Clip");
                
                default:
                    return String.Empty;
            }            
        }
    }

}
