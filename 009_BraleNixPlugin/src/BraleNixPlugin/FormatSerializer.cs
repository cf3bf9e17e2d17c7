/*
 * Identifies firmware files and loads them. DetectFormat reads a file's first bytes and tries each
 * header parser in turn. LoadFile and LoadStream wrap ProtectedBlob loading, and LoadDevice and
 * LoadDeviceStream pass a Device factory through ValidateDevice, which logs any failure and turns
 * it into a FileLoadException. ValidateDevice also gets a hardware name and variant from
 * ReadHardwareInfo, which CountAscii and DecodeAscii support, and requires that name to have a
 * synchronization definition. ResolveVariant and ClassifyProtocol map names, variants and protocol
 * versions to a HardwareClass.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

using UdPluginApi.Utilities;

using BraleNix.Utilities;

using HardwareVariantOfFirmware = System.Collections.Generic.KeyValuePair<string, BraleNix.Utilities.HardwareVariant>;


namespace BraleNixPlugin
{
	internal static class FormatSerializer
	{
		internal enum FileFormat
		{
			Unknown,
			Sensor,
			Panel,
			// The names the device class reads them by: a firmware image (the sensor header) and a
			// package (the panel envelope).
			Firmware = Sensor,
			Package = Panel
		}

		internal static FileFormat DetectFormat(string path)
		{
			// Math.Max(11, 32) is 32, enough for EnvelopeHeader, which reads up to offset 31; a
			// shorter file leaves the remaining bytes zero.
			byte[] buffer = new byte[Math.Max(11, 32)];
			using (FileStream stream = File.OpenRead(path))
			{
				stream.Read(buffer, 0, buffer.Length);
				try
				{
					// Order matters: a buffer that ModernHeader accepts is reported as Sensor
					// without trying the envelope, and an exception from either constructor only
					// means "not this format".
					_ = new ModernHeader(buffer);
					return FileFormat.Sensor;
				}
				catch (Exception)
				{

				}
				try
				{
					_ = new EnvelopeHeader(buffer);
					return FileFormat.Panel;
				}
				catch (Exception)
				{

				}
			}
			return FileFormat.Unknown;
		}



		internal static ProtectedBlob LoadFile(IUdFailureLog log, string path)
		{
			using (FileStream stream = File.OpenRead(path))
			{
				return FormatSerializer.LoadStream(log, stream);
			}
		}

		internal static ProtectedBlob LoadStream(IUdFailureLog log, Stream stream)
		{
			ProtectedBlob result;

			try
			{
				result = ProtectedBlob.Load(stream);
			}
			catch (Exception exception)
			{
				// Logging is optional; the caller always gets a FileLoadException with the
				// localized text and the original exception as its inner exception.
				if (log.LogOn)
				{
					log.Write(string.Format("[{{0}}]載入 sensor 檔案發生錯誤，錯誤原因 : {0}", exception));
				}
				throw new FileLoadException(ResourceStrings.LocalizedText68(), exception);
			}

			return result;
		}




		internal static Device LoadDevice(IUdFailureLog log, string Path)
		{
			
			return ValidateDevice(log, delegate
			{
				
				return Device.Load(Path, false);
			});
		}



		
		
		internal static Device LoadDeviceStream(IUdFailureLog log, Stream Source)
		{
			
			return ValidateDevice(log, delegate
			{
				return Device.Load(Source, false);
			});
		}



		/// <summary>
		/// Only Luna and LunaV2 map to special classes: LunaV2 with B500 gives Ats250B, LunaV2 with
		/// Ats500 gives Ats500Sensor, Luna with B500 gives LiteUp, and every other pair gives
		/// Normal.
		/// </summary>
		internal static HardwareClass ResolveVariant(string name, HardwareVariant variant)
		{


			string text = name;
			if (!(text == LunaProtocolManagerConfig.Luna))
			{
				if (!(text == LunaProtocolManagerConfig.LunaV2))
				{
					return HardwareClass.Normal;
				}
				if (variant == HardwareVariant.B500)
				{
					return HardwareClass.Ats250B;
				}
				if (variant != HardwareVariant.Ats500)
				{
					return HardwareClass.Normal;
				}
				return HardwareClass.Ats500Sensor;
			}
			else
			{
				if (variant == HardwareVariant.B500)
				{
					return HardwareClass.LiteUp;
				}
			}

	

			return HardwareClass.Normal;
		}

		internal static HardwareClass ClassifyProtocol(ProtocolVersion version)
		{
			// Versions below P4002 are Normal; P4002 and later are Synchronize.
			if (version < ProtocolVersion.P4002)
			{
				return HardwareClass.Normal;
			}
			return HardwareClass.Synchronize;
		}

		internal static HardwareVariantOfFirmware ReadHardwareInfo(Device device)
		{
			return FormatSerializer.ReadHardwareInfo(new DeviceAdapter(device));
		}



		/// <summary>
		/// The checks run in order, and each failure throws FileLoadException: the factory call,
		/// the data-range check, a recognised hardware name and variant, and a synchronization
		/// definition for that name on the LUNA_V2 panel model.
		/// </summary>
		private static Device ValidateDevice(IUdFailureLog log, Func<Device> factory)
		{
			Device device;

			try
			{
				device = factory();
			}
			catch (Exception exception)
			{
				if (log.LogOn)
				{
					log.Write(string.Format("[{0}]解析 manifest 區塊 發生錯誤，錯誤原因 : {1}", factory.Method.Name, exception));
				}
				throw new FileLoadException(ResourceStrings.LocalizedText68(), exception);
			}
			// 失败检测代码固定为 5472
			// 偏移范围固定为 0x8200 ~ 0xffff
			if (!device.HasDataInRange(5472, 0x_8200, 0x_ffff))
			{
				throw new FileLoadException(ResourceStrings.LocalizedText68());
			}

			HardwareVariantOfFirmware hardwareOfFirmware = FormatSerializer.ReadHardwareInfo(device);
			// A null name or an Unknown variant means that no probed address gave a usable
			// identity block.
			if (hardwareOfFirmware.Key == null || hardwareOfFirmware.Value == HardwareVariant.Unknown)
			{
				throw new FileLoadException(ResourceStrings.LocalizedText68());
			}

			// 辨识韌體是否可燒錄
			try
			{
				_ = PanelModelData.ValueOf(PanelModel.LUNA_V2).GetSynchronizationDefinition(hardwareOfFirmware.Key);
			}
			catch (NotSupportedException)
			{
				throw new FileLoadException(string.Format(ResourceStrings.LocalizedText69(), hardwareOfFirmware));
			}

			return device;
		}

		/// <summary>
		/// Calls WriteBlock at three fixed addresses in turn with a 128-byte array; the first call
		/// that returns true picks the variant, and the text is then decoded from that array. For
		/// example, text "XY-CORE-1.23 10.5.6" gives the key "CORE", because it follows an
		/// uppercase prefix and hyphen and is followed by a version, spaces and a digit group.
		/// </summary>
		private static HardwareVariantOfFirmware ReadHardwareInfo(IFrameTransport transport)
		{
            byte[] array = new byte[128];
			HardwareVariant hardwareVariant;
            if (transport.WriteBlock(0, 134283776u, array, 0u, (uint)array.Length))
			{
				hardwareVariant = HardwareVariant.B500;
			}
			else
			{
				if (transport.WriteBlock(0, 1610612736u, array, 0u, (uint)array.Length))
				{
					hardwareVariant = HardwareVariant.B500;
				}
				else if (transport.WriteBlock(0, 1644167168u, array, 0u, (uint)array.Length))
				{
					hardwareVariant = HardwareVariant.Ats500;
				}
				else
				{
					return new HardwareVariantOfFirmware(key: null, HardwareVariant.Unknown);
				}
				// Applies only to the second and third addresses: byte 10 must be zero and the
				// first ten bytes must decode to the fixed string, otherwise the result is
				// Unknown.
				if (array[10] != 0 || !StringComparer.Ordinal.Equals(@"ATS-B500  V1.11  2024/5/27", FormatSerializer.DecodeAscii(array, 0, 10)))
				{
					return new HardwareVariantOfFirmware(key: null, HardwareVariant.Unknown);
				}
			}

			// CountAscii stops only at a byte of 127 or more, so zero bytes among the 128 stay in
			// the decoded text.
			string text = FormatSerializer.DecodeAscii(array, 0, FormatSerializer.CountAscii(array, 0, array.Length));
			if (string.IsNullOrEmpty(text))
			{
				return new HardwareVariantOfFirmware(key: null, HardwareVariant.Unknown);
			}

			// The match is the part after a capital-letter prefix and hyphen, before a
			// "-digits.digits" version, whitespace and a date-like group. The possessive
			// quantifiers (x++) are atomic groups in .NET's syntax, where "++" throws.
			Match match = Regex.Match(text, "(?<=\\p{Lu}+-)" + "(?>[^-]+)(?=([-](?>\\d+)\\.(?>\\d+))(?>\\p{Z}+)(?=\\d{1,4}\\D{1,2}\\d{1,2}\\D{1,2}\\d{1,4}))", RegexOptions.Singleline | RegexOptions.CultureInvariant);
			if (!match.Success)
			{
				return new HardwareVariantOfFirmware(key: null, HardwareVariant.Unknown);
			}

			return new HardwareVariantOfFirmware(match.Value, hardwareVariant);
		}


		/// <summary>
		/// Returns the length of the leading run of bytes below 127; for example, bytes 65, 66, 200
		/// give 2. If every byte is below 127 it returns count.
		/// </summary>
		private static int CountAscii(byte[] data, int offset, int count)
		{
			int num;
			for (num = 0; num < count; num++)
			{
				if (data[num + offset] >= 127)
				{
					break;
				}
			}

			return num;
		}

		/// <summary>
		/// Returns null for a non-positive count or for any byte the strict decoder rejects, so
		/// callers can treat null as "not readable".
		/// </summary>
		private static string DecodeAscii(byte[] data, int offset, int count)
		{
			if (count <= 0)
			{
				return null;
			}

			Decoder decoder = Encoding.ASCII.GetDecoder();
			decoder.Fallback = DecoderFallback.ExceptionFallback;
			try
			{
				char[]  array = new char[count];
				var     bytesUsed    = 0;
				var     charsUsed   = 0;
				bool    completed;
				
				decoder.Convert(data, offset, count, array, 0, count, true, out bytesUsed, out charsUsed, out completed);
				// ASCII maps one byte to one char, so the counts must be equal and completed must
				// be true for the whole range to count as decoded.
				if (bytesUsed != charsUsed || !completed)
					return null;

				return new string(array);
			}
			catch (DecoderFallbackException)
			{
				return null;
			}
		}
	}
}
