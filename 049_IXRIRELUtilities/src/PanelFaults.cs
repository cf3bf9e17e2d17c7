using System.Collections.Generic;

namespace IXRIREL.Utilities
{
	/// <summary>
	/// Definitions for Faultmessages.
	/// </summary>
	public static class PanelFaults
	{
		/// <summary>
		/// FaultCode: "Success"
		/// </summary>
		public const int Success = 0x00;
		/// <summary>
		/// FaultCode: "No access"
		/// </summary>
		public const int NoAccess = 0x02;
		/// <summary>
		/// FaultCode: Given object does not exist.
		/// </summary>
		public const int NoObject = 0x03;
		/// <summary>
		/// FaultCode: no more items in log or not supported by Panel
		/// </summary>
		public const int LogNewest = 0x04;
		/// <summary>
		/// FaultCode: no more items in log or not supported by Panel
		/// </summary>
		public const int LogOldest = 0x05;
		/// <summary>
		/// FaultCode: Panel is offline..
		/// </summary>
		public const int Offline = 0x15;
		/// <summary>
		/// FaultCode: Panel is busy.
		/// </summary>
		public const int StatusBusy = 0x17;
		/// <summary>
		/// FaultCode: panel is not in a valid state to write.
		/// </summary>
		public const int WrongState = 0x18;
		/// <summary>
		/// FaultCode: Operation is cancelled.
		/// </summary>
		public const int OperationCanceled = 0x1e;
		/// <summary>
		/// FaultCode: Fault message is not supported.
		/// </summary>
		public const int FaultFeatureNotSupported = 0x32;
		/// <summary>
		/// FaultCode: Methode is not found.
		/// </summary>
		public const int MethodNotFound = 0xffff;
		/// <summary>
		/// FaultCode: Repeat.
		/// </summary>
		public const int StatusRetry = 0x33;

		/// <summary>
		/// Dictionary with fault codes and fault codes descriptions.
		/// </summary>
		private static readonly IDictionary<int, string> sm_faultCodes = new Dictionary
		                                                          <int, string>
		                                                          {
				{2, "STR_FAULT_2"},
				{3, "STR_FAULT_3"},
				{0x14, "STR_FAULT_4"},
				{0x17, "STR_FAULT_17"},
				{0x18, "STR_FAULT_18"},
				{0x1b, "STR_FAULT_B"},
				{0x1c, "STR_FAULT_C"},
				{0x1d, "STR_FAULT_D"},
				{0x1f, "STR_FAULT_F"},
				{0x20, "STR_FAULT_20"},
				{0x21, "STR_FAULT_21"},
				{0x22, "STR_FAULT_22"},
				{0x23, "STR_FAULT_23"},
				{0x24, "STR_FAULT_24"},
				{0x25, "STR_FAULT_25"},
				{0x26, "STR_FAULT_26"},
				{0x27, "STR_FAULT_27"},
				{0x28, "STR_FAULT_28"},
				{0x29, "STR_FAULT_29"},
				{0x2a, "STR_FAULT_2A"}
		                                                          };

		/// <summary>
		/// Gets the name of the resource.
		/// </summary>
		/// <param name="code">The code.</param>
		/// <returns></returns>
		public static string GetResourceName(int code)
		{
			// Codes missing from the table map to STR_FAULT_UNKNOWN. That includes Success,
			// LogNewest, LogOldest, Offline, OperationCanceled, FaultFeatureNotSupported,
			// StatusRetry and MethodNotFound, which are declared above but not in the table. 0x14
			// is in the table but has no named constant.
			string name;
			if (!sm_faultCodes.TryGetValue(code, out name))
				name = "STR_FAULT_UNKNOWN";
			return name;
		}
	}
}
