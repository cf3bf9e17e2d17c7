// The event-detail encoders of EventLogUtils that the log upload (047 LogUploadOperation) calls, joined from EvteTix
// 016's EventLogUtils.
namespace IXRIREL.Utilities
{
    public static partial class EventLogUtils
    {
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
    }
}
