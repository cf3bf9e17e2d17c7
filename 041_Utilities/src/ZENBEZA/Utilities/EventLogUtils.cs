/*
 * Holds one event log entry's text, an extra user address and a key/value details map, and turns
 * them into display text. The details come either as pairs or as a JSON object string.
 * SerializeDetails writes such a map back to compact JSON with the namespace prefix removed from
 * keys. EventText and GetDetails read the map only through the TryGetDetail overloads, which
 * accept a key with or without the prefix and convert the stored value to long, bool, DateTime or
 * bytes. GetDetails checks a fixed series of keys and joins the non-blank fragments, using
 * resource strings, enum names and a caller-supplied device description callback.
 */
using ZENBEZA.Config;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZENBEZA.Utilities
{
    public class EventLogUtils
    {

        /// <summary>
        /// Explicit event text; when it is null, EventText falls back to keys in the details map.
        /// </summary>
        private readonly string detTxt;
        /// <summary>
        /// User address that GetDetails shows only when it is greater than zero.
        /// </summary>
        private readonly long extUsr;
        /// <summary>
        /// Null whenever no detail pairs were given, so every lookup then fails without touching a
        /// dictionary.
        /// </summary>
        private readonly IDictionary<string, object> details;

        /// <summary>
        /// Copies the pairs into a new dictionary. A key given twice makes Dictionary.Add throw
        /// ArgumentException, and a null or empty sequence leaves the details map null.
        /// </summary>
        public EventLogUtils(string eventText, long extraUser, IEnumerable<KeyValuePair<string, object>> extraDetails)
        {
            detTxt = eventText;
            extUsr = extraUser;

            // The Lazy wrapper creates the dictionary only when the first pair is added, which is
            // what lets the check below tell "no pairs" from "some pairs".
            var detLaz = new Lazy<IDictionary<string, object>>(() => new Dictionary<string, object>());

            if (extraDetails != null)
            {
                foreach (var item in extraDetails)
                {
                    detLaz.Value.Add(item);
                }
            }

            // IsValueCreated is false when the loop added nothing, for example when extraDetails
            // is empty, so details stays null rather than becoming an empty map.
            if (detLaz.IsValueCreated)
            {
                details = detLaz.Value;
            }
        }

        /// <summary>
        /// Parses the details from a JSON object string. Null, empty or white-space text passes
        /// null and leaves the map null. Text that is not a JSON object makes the Newtonsoft
        /// deserializer throw before the other constructor runs.
        /// </summary>
        public EventLogUtils(string eventText, long extraUser, string extraDetails)
            : this(eventText, extraUser,
            !string.IsNullOrWhiteSpace(extraDetails) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(extraDetails) : null
            )
        { }

        /// <summary>
        /// Copies the map with each key passed through TrimDetailKey and writes it as compact JSON.
        /// Both null and empty input give null, so an empty map is never written as {}. Two keys
        /// that become equal after trimming, such as the same name with and without the prefix,
        /// make Add throw.
        /// </summary>
        public static string SerializeDetails(IDictionary<string, object> extraDetails)
        {
            if (extraDetails == null)
            {
                return null;
            }

            var jsonDetails = new Dictionary<string, object>();

            foreach (var item in extraDetails)
            {
                jsonDetails.Add(TrimDetailKey(item.Key), item.Value);
            }

            if (!jsonDetails.Any())
            {
                return null;
            }

            return JsonConvert.SerializeObject(jsonDetails, Formatting.None);
        }

        /// <summary>
        /// Maps a class ID to its device kind; any unmapped class gives -1 cast to ZENBEZADevices,
        /// which callers must treat as "no device".
        /// </summary>
        public static ZENBEZADevices ClassID2ZENBEZADevices(ClassID classId)
        {
            switch (classId)
            {
                case ClassID.Zone: return ZENBEZADevices.ZonesDev;
                case ClassID.Area: return ZENBEZADevices.ActionDev;
                case ClassID.RAS: return ZENBEZADevices.RasDev;
                case ClassID.DGP: return ZENBEZADevices.DgpDev;
                case ClassID.Panel: return ZENBEZADevices.PanelDev;
                case ClassID.System: return ZENBEZADevices.SystemDev;
                case ClassID.Door: return ZENBEZADevices.DoorDev;
                case ClassID.CommPath: return ZENBEZADevices.PathOptDev;
                case ClassID.Fob: return ZENBEZADevices.FobDev;
                case ClassID.Reader: return ZENBEZADevices.ReaderDev;
                default: return (ZENBEZADevices)(-1);
            }
        }

        /// <summary>
        /// Explicit text wins; otherwise the first of three detail keys that is present supplies
        /// the text via ToString. A key that is present with a null value ends the search with
        /// null, because the later keys are tried only when a lookup fails, not when the value
        /// found is null.
        /// </summary>
        public string EventText => detTxt ?? (
            details != null
            ? (TryGetDetail(DetailKeys.EvnKey, out object evtNamKeyVal) ? evtNamKeyVal
            /* Fallback keys in case the keys are wrong/old. */
            : TryGetDetail(DetailKeys.EvtNamKeyVal, out object evtNamVal) ? evtNamVal
            : TryGetDetail(DetailKeys.EvtTxtVal, out object evtTxtVal) ? evtTxtVal
            : null)?.ToString()
            : null
            );

        /// <summary>
        /// Collects one fragment per recognised detail in the fixed order below and joins them with
        /// "; ". Every value goes through a typed TryGetDetail, so a missing key or a value of the
        /// wrong kind just skips its fragment. Helpers return empty text for values they cannot
        /// describe, and the final Where drops those; for example, a user address of 0 or an
        /// unknown debug type adds nothing.
        /// </summary>
        public string GetDetails(EventDetailsEnumTypes enumTypes, Func<ZENBEZADevices, int, string> getDeviceDescription)
        {
            List<string> list = new List<string>();

            if (extUsr > 0)
            {
                list.Add(GetDeviceDetail(extUsr, ZENBEZADevices.UserDev, getDeviceDescription));
            }

            if (TryGetDetail(DetailKeys.FuseType, out long fuseType))
            {
                list.Add(GetEnumDetail(enumTypes.FuseType, fuseType));
            }

            if (TryGetDetail(DetailKeys.SirenType, out long sirenType))
            {
                list.Add(GetEnumDetail(enumTypes.SirenType, sirenType));
            }

            if (TryGetDetail(DetailKeys.TamperType, out long tamperType))
            {
                list.Add(GetEnumDetail(enumTypes.TamperType, tamperType));
            }

            if (TryGetDetail(DetailKeys.CSAddr, out long cSAddr))
            {
                list.Add(GetDeviceDetail(cSAddr, ZENBEZADevices.CSDev, getDeviceDescription));
            }

            if (TryGetDetail(DetailKeys.EvtTim, out DateTime eventTimeUtc))
            {
                // The stored time is UTC (see the DateTime reader) and is shown in the machine's
                // local time with milliseconds.
                list.Add(eventTimeUtc.ToLocalTime().ToString("yyyy/MM/dd HH:mm:ss.fff"));
            }

            if (TryGetDetail(DetailKeys.MacCode, out long macCode))
            {
                list.Add(string.Format("{0} {1}", CultureResources.GetString("MACCode"), macCode));
            }

            if (TryGetDetail(DetailKeys.SDIMacCode, out long sDIMacCode))
            {
                list.Add(string.Format("{0} {1}", CultureResources.GetString("SDI_MACCode"), sDIMacCode));
            }

            if (TryGetDetail(DetailKeys.DBGMsg, out long dbgMsg))
            {
                list.Add(GetDebugType(dbgMsg));
            }

            // Types 1, 4 and 7 name the panel from DBGPnl as a RAS device, and types 2, 3 and 5
            // add fixed text; any other value adds nothing.
            if (TryGetDetail(DetailKeys.DBGType, out long DBGType))
            {
                switch (DBGType)
                {
                    case 1:
                    case 4:
                    case 7:
                        if (TryGetDetail(DetailKeys.DBGPnl, out long DBGPnl))
                        {
                            list.Add(GetDeviceDetail(DBGPnl, ZENBEZADevices.RasDev, getDeviceDescription));
                        }
                        break;
                    case 2:
                        list.Add(CultureResources.GetString("SystemDebugText"));
                        break;
                    case 3:
                        list.Add(CultureResources.GetString("PanelDebugText"));
                        break;
                    case 5:
                        list.Add(CultureResources.GetString("OtherDebugText"));
                        break;
                }
            }

            // A picture entry adds its ID, then adds a source line only when the source value is a
            // defined member of the PictureSourceType enum.
            if (TryGetDetail(DetailKeys.PicIDx, out long pictureId))
            {
                list.Add(string.Format("{0} {1}", CultureResources.GetString("Video"), pictureId));

                // A missing source or subtype falls back to a fixed default; the default source
                // still produces text only if that value is defined in the enum.
                if (!TryGetDetail(DetailKeys.PicSrc, out long pictureSource))
                {
                    pictureSource = 255;
                }

                if (!TryGetDetail(DetailKeys.PicSub, out long pictureSubtype))
                {
                    pictureSubtype = 65535;
                }

                if (enumTypes.PictureSourceType != null && Enum.IsDefined(enumTypes.PictureSourceType, (int)pictureSource))
                {
                    // The enum member's name is used as a composite format string with the subtype
                    // as argument {0}; a name without a placeholder is shown unchanged.
                    list.Add(string.Format(GetEnumDetail(enumTypes.PictureSourceType, pictureSource), pictureSubtype));
                }
            }

            if (TryGetDetail(DetailKeys.CorId, out long cameraMode))
            {
                list.Add(GetEnumDetail(enumTypes.CameraMode, cameraMode));
            }

            if (TryGetDetail(DetailKeys.FltSrc, out long filterSource))
            {
                list.Add(GetEnumDetail(enumTypes.FilterEventSources, filterSource));
            }

            // The DlrLog value is passed as-is as the first format argument of each of the three
            // optional status lines, and nothing is added when none of them is present.
            if (TryGetDetail(DetailKeys.DlrLog, out object ctx))
            {
                if (TryGetDetail(DetailKeys.DlrLogEvnTyp, out long contextEvntType))
                {
                    list.Add(CultureResources.Format("DlrLogTypTxt", ctx, GetEnumDetail(enumTypes.EventType, contextEvntType)));
                }

                if (TryGetDetail(DetailKeys.DlrLogPwrSts, out long contextPwrStatus))
                {
                    list.Add(CultureResources.Format("DlrLogPwrStsTxt", ctx, GetEnumDetail(enumTypes.DlrLogPwrSource, contextPwrStatus)));
                }

                if (TryGetDetail(DetailKeys.DlrLogChgSts, out long contextBattStatus))
                {
                    list.Add(CultureResources.Format("DlrLogChgStsTxt", ctx, GetEnumDetail(enumTypes.DlrLogChgSource, contextBattStatus)));
                }
            }

            if (TryGetDetail(DetailKeys.LogUsrMsg, out long loginUserAddressMac))
            {
                list.Add(CultureResources.Format("LogUsrMsgTxt", loginUserAddressMac));
            }

            if (TryGetDetail(DetailKeys.CommPthAddr, out long commPathAddress))
            {
                list.Add(GetDeviceDetail(commPathAddress, ZENBEZADevices.PCConnDev, getDeviceDescription));
            }

            if (TryGetDetail(DetailKeys.InitVecNum, out long initVecNum))
            {
                list.Add(CultureResources.Format("InitVecNumTxt", initVecNum));
            }

            if (TryGetDetail(DetailKeys.SesBlkNum, out long sesBlkNum))
            {
                list.Add(CultureResources.Format("SesBlkNumTxt", sesBlkNum));
            }

            var isSuccess = TryGetDetail(DetailKeys.BlkStat, out long blkStat);

            if (isSuccess)
            {
                list.Add(CultureResources.Format("BlkStatTxt", blkStat));
            }

            if (TryGetDetail(DetailKeys.BlkCnt, out long blkCnt))
            {
                list.Add(CultureResources.Format("BlkCntTxt", blkCnt));
            }

            if (TryGetDetail(DetailKeys.BlkReason, out long blkReason))
            {
                list.Add(GetFlashBlockReasonText(blkReason));
            }

            if (TryGetDetail(DetailKeys.BlkDbgMsg, out long blkDbgMsg))
            {
                list.Add(GetDebugMessageText(blkDbgMsg));
            }

            if (TryGetDetail(DetailKeys.PrevBlkReason, out long prevBlkReason))
            {
                list.Add(GetFlashBlockReasonText(prevBlkReason));
            }

            if (TryGetDetail(DetailKeys.UntBlkMin, out long untBlkMin))
            {
                list.Add(CultureResources.Format("UntBlkMinTxt", untBlkMin));
            }

            if (TryGetDetail(DetailKeys.PinFailCnt, out long pinFailCnt))
            {
                list.Add(CultureResources.Format("PinFailCntTxt", pinFailCnt));
            }

            if (TryGetDetail(DetailKeys.PinFailMax, out long pinFailMax))
            {
                list.Add(CultureResources.Format("PinFailMaxTxt", pinFailMax));
            }

            if (TryGetDetail(DetailKeys.PinFailLim, out long pinFailLim))
            {
                list.Add(GetFlashBlockReasonText(pinFailLim));
            }

            if (TryGetDetail(DetailKeys.PinDbgMsg, out long pinDbgMsg))
            {
                list.Add(GetDebugMessageText(pinDbgMsg));
            }

            if (TryGetDetail(DetailKeys.KeyReqEvtObj, out long keyReqEvtObj))
            {
                list.Add(CultureResources.Format("KeyReqEvtObjTxt", keyReqEvtObj));
            }

            if (TryGetDetail(DetailKeys.KeyReqEvtSrc, out long keyReqEvtSrc))
            {
                list.Add(CultureResources.Format("KeyReqEvtSrcTxt", keyReqEvtSrc));
            }

            if (TryGetDetail(DetailKeys.KeyReqEvtId, out long keyReqEvtId))
            {
                list.Add(CultureResources.Format("KeyReqEvtIdTxt", keyReqEvtId));
            }

            // The > 0 check matches GetDeviceDetail's own guard, so an address of 0 or below adds
            // nothing either way.
            if (TryGetDetail(DetailKeys.KeyPadAddr, out long readerID) && readerID > 0)
            {
                list.Add(GetDeviceDetail(readerID, ZENBEZADevices.ReaderDev, getDeviceDescription));
            }

            if (TryGetDetail(DetailKeys.RgnAddr, out long regionType) && regionType > 0)
            {
                list.Add(GetDeviceDetail(regionType, ZENBEZADevices.RegionDev, getDeviceDescription));
            }

            if (TryGetDetail(DetailKeys.EUDCLiftAddr, out long eUDCLiftAddr) && eUDCLiftAddr > 0)
            {
                list.Add(GetDeviceDetail(eUDCLiftAddr, ZENBEZADevices.EUDC_LiftDev, getDeviceDescription));
            }

            // A sync entry needs the time and a transaction ID of at least six bytes, which are
            // read by index.
            if (TryGetDetail(DetailKeys.ReqDatTime, out DateTime syncDateTime)
                && TryGetDetail(DetailKeys.PnlReqSeqNum, out byte[] trnIds) && trnIds.Length >= 6)
            {
                // A flag that is missing or is not a bool reads as false, so with neither flag set
                // the sync entry adds nothing.
                TryGetDetail(DetailKeys.SrvrQueueFull, out bool serverQFull);
                TryGetDetail(DetailKeys.LowPriorityQueueFull, out bool lowPriorityQFull);
                // Bytes 0 to 5 are written in decimal, so {1,2,3,4,5,6} gives "1-2-3-4-5-6-"
                // followed by the time in DateTime's default current-culture text; any bytes
                // beyond six are ignored.
                var syncTimeBase = $"{trnIds[0]}-{trnIds[1]}-{trnIds[2]}-{trnIds[3]}-{trnIds[4]}-{trnIds[5]}-{syncDateTime}";

                // Each full queue adds its own entry, so with both flags set there are two entries
                // sharing the same base.
                if (serverQFull)
                {
                    list.Add(syncTimeBase + ":S:QF");
                }

                if (lowPriorityQFull)
                {
                    list.Add(syncTimeBase + ":L:QF");
                }
            }

            return string.Join("; ", list.Where(x => !string.IsNullOrWhiteSpace(x)));
        }

        /// <summary>
        /// Used both when serializing and when looking up, so stored keys and requested keys meet
        /// in their short form.
        /// </summary>
        private static string TrimDetailKey(string x) => x.StartsWith(DetailKeys.NsPrefix)
            ? x.Substring(7) : x;

        /// <summary>
        /// Tries the trimmed key first and then the key as given, so both a map written by
        /// SerializeDetails (short keys) and one holding full prefixed keys answer. A found key
        /// with a null value still returns true, with a null detail.
        /// </summary>
        private bool TryGetDetail(string key, out object detail)
        {
            if (details != null)
            {
                return details.TryGetValue(TrimDetailKey(key), out detail) || details.TryGetValue(key, out detail);
            }

            detail = default;
            return false;
        }

        /// <summary>
        /// Converts with Convert.ToInt64, so numeric strings such as "12" and other numeric types
        /// are accepted. A present null converts to 0 and counts as found. Any conversion error is
        /// swallowed and reported as not found with 0.
        /// </summary>
        private bool TryGetDetail(string key, out long detail)
        {
            if (TryGetDetail(key, out object val))
            {
                try
                {
                    detail = Convert.ToInt64(val);
                    return true;
                }
                catch (Exception) { /* value with wrong type */ }
            }

            detail = 0;
            return false;
        }

        /// <summary>
        /// Only an actual bool counts; the text "true" or a number is treated as not found.
        /// </summary>
        private bool TryGetDetail(string key, out bool detail)
        {
            if (TryGetDetail(key, out object val) && val is bool bolVal)
            {
                detail = bolVal;
                return true;
            }

            detail = false;
            return false;
        }

        /// <summary>
        /// Accepts either an ISO string with exactly seven fraction digits and an optional zone
        /// designator, or a DateTime value, and returns UTC. A string in any other shape returns
        /// false at once without reaching the DateTime branch.
        /// </summary>
        private bool TryGetDetail(string key, out DateTime detail)
        {
            if (TryGetDetail(key, out object val) && val is string strVal)
            {
                // AssumeUniversal treats a string without an offset as UTC, and AdjustToUniversal
                // converts one that has an offset; for example, 12:00 with +02:00 becomes 10:00
                // UTC.
                return DateTime.TryParseExact(strVal, "yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fffffffK",
                    null, System.Globalization.DateTimeStyles.AdjustToUniversal | System.Globalization.DateTimeStyles.AssumeUniversal, out detail);
            }

            if (TryGetDetail(key, out object dtObj) && dtObj is DateTime dtVal)
            {
                // The JSON reader may already have read an ISO date as a DateTime; an unspecified
                // kind is taken as UTC, like the string form.
                detail = dtVal.Kind == DateTimeKind.Unspecified ? DateTime.SpecifyKind(dtVal, DateTimeKind.Utc) : dtVal.ToUniversalTime();
                return true;
            }

            detail = DateTime.MinValue;
            return false;
        }

        /// <summary>
        /// Decodes a Base64 string. Text that is not valid Base64 makes Convert.FromBase64String
        /// throw FormatException, which propagates to the caller. Any non-string value reports not
        /// found with a null array.
        /// </summary>
        private bool TryGetDetail(string key, out byte[] detail)
        {
            if (TryGetDetail(key, out object val) && val is string strVal)
            {
                detail = Convert.FromBase64String(strVal);
                return true;
            }

            detail = null;
            return false;
        }

        private static string GetDebugMessageText(long dbgMsg) => CultureResources.Format("DebugMessageText", dbgMsg);

        /// <summary>
        /// Block reason, previous block reason and PIN fail limit all share this one resource text.
        /// </summary>
        private static string GetFlashBlockReasonText(long blkReason) => CultureResources.Format("BlockReasonText", blkReason);

        /// <summary>
        /// Builds "title" or "title (description)" for the seven device kinds listed below, and
        /// empty text for any other kind or for an address of 0 or below. The description callback
        /// is called only when it is given and the address fits in an int. For example, address 5
        /// with a callback returning "Front" gives the formatted title followed by " (Front)",
        /// while a blank description leaves just the title.
        /// </summary>
        private static string GetDeviceDetail(long deviceAddress, ZENBEZADevices deviceType, Func<ZENBEZADevices, int, string> getDescription)
        {
            if (deviceAddress <= 0)
            {
                return string.Empty;
            }

            string deviceText;

            switch (deviceType)
            {
                case ZENBEZADevices.CSDev:
                    deviceText = "CSAddrText";
                    break;
                case ZENBEZADevices.UserDev:
                    deviceText = "UserAddrText";
                    break;
                case ZENBEZADevices.PCConnDev:
                    deviceText = "CommPthAddrText";
                    break;
                case ZENBEZADevices.ReaderDev:
                    deviceText = "KeyPadAddrText";
                    break;
                case ZENBEZADevices.RegionDev:
                    deviceText = "RgnAddrText";
                    break;
                case ZENBEZADevices.RasDev:
                    deviceText = "RasAddrText";
                    break;
                case ZENBEZADevices.EUDC_LiftDev:
                    deviceText = "LiftAddrText";
                    break;
                default:
                    return string.Empty;
            }

            string title = CultureResources.Format(deviceText, deviceAddress);
            string desc = (getDescription != null && deviceAddress <= int.MaxValue) ? getDescription(deviceType, (int)deviceAddress) : null;

            return string.IsNullOrWhiteSpace(desc)
                ? title
                : string.Format("{0} ({1})", title, desc);
        }

        /// <summary>
        /// Only 1 and 2 have text; any other value gives empty text, which GetDetails drops.
        /// </summary>
        private static string GetDebugType(long dbgMsg)
        {
            switch (dbgMsg)
            {
                case 1: return CultureResources.GetString("Specific");
                case 2: return CultureResources.GetString("System");
                default: return string.Empty;
            }
        }

        /// <summary>
        /// Returns the member name when the value fits in an int and is defined in the enum,
        /// otherwise the number itself; for example, an undefined 99 gives "99".
        /// </summary>
        private static string GetEnumDetail(Type enumType, long enumVal)
        {
            return enumVal >= int.MinValue && enumVal <= int.MaxValue && Enum.IsDefined(enumType, (int)enumVal)
                ? Enum.GetName(enumType, (int)enumVal) : enumVal.ToString();
        }

    }
}
