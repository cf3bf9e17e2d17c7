using System;
using System.Text;
using System.Globalization;
using IXRIREL.Config;

namespace IXRIREL.Utilities
{
	/// <summary>
	/// Utility of <see cref="EventLog">EventLog</see>.
	/// </summary>
	public static partial class EventLogUtils
	{
		/// <summary>
		/// Converts <see cref="ClassID"/> to <see cref="ATSDevices"/> value.
		/// </summary>
		/// <param name="classId"><see cref="ClassID">ClassID</see> to be converted.</param>
		/// <returns><see cref="ATSDevices">ATSDevices</see> indicating a type of ATS device.</returns>
		public static ATSDevices ClassID2ATSDevices(ClassID classId)
		{
			switch (classId)
			{
			case ClassID.Zone:		return ATSDevices.ZonesDev;
			// Area maps to ActionDev, not to an area-named device.
			case ClassID.Area:		return ATSDevices.ActionDev;
			case ClassID.RAS:		return ATSDevices.RasDev;
			case ClassID.DGP:		return ATSDevices.DgpDev;
			case ClassID.Panel:		return ATSDevices.PanelDev;
			case ClassID.System:	return ATSDevices.SystemDev;
			case ClassID.CommPath:	return ATSDevices.PathOptDev;
			case ClassID.Fob:		return ATSDevices.FobDev;
			// Unknown class ids give -1, which is not a named member.
			default:				return (ATSDevices)(-1);
			}
		}

		/// <summary>
		/// Decodes DateTime encoded in trace logs.
		/// </summary>
		/// <param name="value">Encoded value.</param>
		/// <returns><see cref="DateTime"/> result.</returns>
		/// <remarks>
		/// Date and time are stored in packed BCD; 16 bits for year, 8 bits each for month, date, hour, minute and second,
		/// and 4 bits for tenths of a second.
		/// </remarks>
		public static DateTime DecodeDateTime(long value)
		{
			// Each field is unpacked from BCD; for example 0x2024 becomes 2024, and the low nibble
			// 0x3 holds tenths, giving 300 ms.
			var y = ToInt32((value >> 48) & 0x0000FFFF);
			var m = ToInt32((value >> 40) & 0x000000FF);
			var d = ToInt32((value >> 32) & 0x000000FF);

			var h = ToInt32((value >> 24) & 0x000000FF);
			var n = ToInt32((value >> 16) & 0x000000FF);
			var s = ToInt32((value >>  8) & 0x000000FF);
			var x = ToInt32((value >>  4) & 0x0000000F);

			// Invalid digits or out-of-range fields make the DateTime constructor throw.
			return new DateTime(y, m, d, h, n, s, x * 100, DateTimeKind.Utc);
		}

		/// <summary>
		/// Gets a name of object related with the specified event code and object number.
		/// </summary>
		/// <param name="eventType">Event type.</param>
		/// <param name="eventDetail">Event details.</param>
		/// <param name="enumTypes">Event details names mapping.</param>
		/// <returns>The name.</returns>
		public static string GetName(int eventType, long eventDetail, EventDetailsEnumTypes enumTypes)
		{
			switch (eventType)
			{
			case (int)EventType.ArmMix:
				return DecodeGroupArm(eventDetail);

			case (int)EventType.Fuse:
			case (int)EventType.SelfTest:
				return DecodeTypedValue(enumTypes.FuseType, eventDetail);

			case (int)EventType.Tamper:
			case (int)EventType.SelfTestTamper:
				return DecodeEnumName(enumTypes.TamperType, eventDetail);

			case (int)EventType.Siren:
			case (int)EventType.SelfTestSiren:
				return DecodeEnumName(enumTypes.SirenType, eventDetail);

			case (int)EventType.Shutter:
			case (int)EventType.Open:
				return eventDetail.ToString();

			case (int)EventType.ShutterOutput:
			case (int)EventType.ActivateSelfTestOutput:
			case (int)EventType.IS1001:
				return eventDetail.ToString();

			case (int)EventType.Chart:
			case (int)EventType.Calendar:
				// eventDetail is combined with an integer value of DateTime.
				var at = new DateTime(eventDetail);
				return at.ToString();

			case (int)EventType.FuseLocation:
				return DecodeFuseLocation(eventDetail);

			case (int)EventType.OutputOnErr:
			case (int)EventType.RelayOff:
				return DecodeObject(eventDetail);

			case (int)EventType.VideoUploadOkBySvr:
			case (int)EventType.VideoUploadOkBySelf:
				return DecodeTypedValue(enumTypes.PictureSourceType, eventDetail);

			case (int)EventType.CameraAccessSuccess:
				return DecodeEnumName(enumTypes.CameraMode, eventDetail);

			default:
				return string.Empty;
			}
		}
		private static string DecodeGroupArm(long value)
		{
			switch (value)
			{
			case 1: return CultureResources.GetString(Dl500Resources.String73)!;
			case 2: return CultureResources.GetString(Dl500Resources.String72)!;
			}
			return string.Empty;
		}
		private static string DecodeTypedValue(Type? type, long value)
		{
			// Layout: bits 48 to 63 hold the card, bits 40 to 47 the kind, and bits 24 to 39 the
			// item.
			int card = 0xFFFF & (int)(value >> 48);
			int kind = 0x00FF & (int)(value >> 40);
			int item = 0xFFFF & (int)(value >> 24);

			var sm = new StringBuilder();
			sm.AppendFormat("{1}{0}", CultureResources.GetString(Dl500Resources.String28)!, card);
			if (type != null)
			{
				if (Enum.IsDefined(type, kind))
					sm.Append(":").AppendFormat(Enum.GetName(type, kind)!, item);
			}
			return sm.ToString();
		}
		private static string DecodeEnumName(Type? type, long value)
		{
			// Values not defined in the enum, or a missing enum type, fall back to the raw number.
			if (type == null || !Enum.IsDefined(type, (int)value))
				return value.ToString();
			return Enum.GetName(type, value)!;
		}
		private static string DecodeFuseLocation(long value)
		{
			var digitCount = (uint)(value >> 32);
			var location = (uint)(value & 0xFFFFFFFF);
			return string.Format("{0} {1}, {2} {3}", CultureResources.GetString(Dl500Resources.String21), digitCount, CultureResources.GetString(Dl500Resources.String22), location);
		}
		private static string DecodeObject(long value)
		{
			var kind = (int)(value >> 32);
			var number = (int)(value & 0xFFFFFFFF);
			switch (kind)
			{
			case 1:
			case 4:
				return string.Format("{1}{0}", CultureResources.GetString(Dl500Resources.String28), number);
			case 3:
				return CultureResources.GetString(Dl500Resources.String29)!;
			case 2:
				return CultureResources.GetString(Dl500Resources.String30)!;
			case 5:
				return CultureResources.GetString(Dl500Resources.String20)!;
			default:
				return string.Empty;
			}
		}
		private static int ToInt32(long rawValue)
		{
			// Format must be Packed BCD. i.e. lower 4 bits stand for one's digit, and the upper 4 bits stand for 10's digit.
			var unpacked = 0;
			var unit = 1;
			// Each nibble is read as one decimal digit; a nibble above 9 still adds its full value
			// to that place.
			for (int value = (int)rawValue; value != 0; value >>= 4)
			{
				unpacked += unit * (value & 0x0F);
				unit *= 10;
			}
			return unpacked;
		}
	}
}
