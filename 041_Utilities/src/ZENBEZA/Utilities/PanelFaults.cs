/*
 * Integer panel result codes, plus a lookup from a code to the resource key of its message. Codes
 * not in the table share one generic key.
 */
using System.Collections.Generic;

namespace ZENBEZA.Utilities
{
	public static class PanelFaults {
		public const int Success = 0;
		public const int NoAccess = 2;
		public const int NoObject = 3;
		public const int LogNewest = 4;
		public const int LogOldest = 5;

		public const int Offline = 21;

		public const int StatusBusy = 23;
		public const int WrongState = 24;

		public const int OperationCanceled = 30;

		public const int FaultFeatureNotSupported = 50;

		public const int LockedAccess = 65;

		public const int StatusRetry = 51;

		/// <summary>
		/// Keys here are written in hex while the constants above are decimal. StatusBusy (23) is
		/// entry 0x17, WrongState (24) is 0x18 and LockedAccess (65) is 0x41. Success, LogNewest,
		/// LogOldest, Offline (21), OperationCanceled (30), FaultFeatureNotSupported (50) and
		/// StatusRetry (51) have no entry.
		/// </summary>
		private static readonly IDictionary<int, string> faultResourceIDs = new Dictionary<int, string> {
			{ 0x02, "Encoder.Error02" },
			{ 0x03, "Encoder.Error03" },
			{ 0x06, "Encoder.Error06" },
			{ 0x0014, "Encoder.Error14" },
			{ 0x0017, "Encoder.Error17" },
			{ 0x0018, "Encoder.Error18" },
			{ 0x001B, "Encoder.Error1B" },
			{ 0x001C, "Encoder.Error1C" },
			{ 0x001D, "Encoder.Error1D" },
			{ 0x1F, "Encoder.Error1F" },
			{ 0x20, "Encoder.Error20" },
			{ 0x21, "Encoder.Error21" },
			{ 0x22, "Encoder.Error22" },
			{ 0x23, "Encoder.Error23" },
			{ 0x24, "Encoder.Error24" },
			{ 0x25, "Encoder.Error25" },
			{ 0x26, "Encoder.Error26" },
			{ 0x27, "Encoder.Error27" },
			{ 0x28, "Encoder.Error28" },
			{ 0x29, "Encoder.Error29" },
			{ 0x2A, "Encoder.Error2A" },
			{ 0x2B, "Encoder.Error2B" },
			{ 0x2C, "Encoder.Error2C" },
			{ 0x0041, "Encoder.Error41" },
			{ 0x0043, "Encoder.Error43" },
			{ 0x0044, "Encoder.Error44" },
		};

		/// <summary>
		/// Never returns null. For example, code 0x06 gives "Encoder.Error06", while code 21 has no
		/// entry and gives "Encoder.Error".
		/// </summary>
		public static string GetResourceName(int code) {
			if(!faultResourceIDs.TryGetValue(code, out string resID))
				resID = "Encoder.Error";
			return resID;
		}
	}
}
