/*
 * Identifies and loads panel package files. DetectFileFormat tries the first 32 bytes against two
 * header parsers, then tries text loaded through the cipher. LoadPackage opens a PackageFile and
 * checks, in order, its IsMatch signature, a JSON payload, a status code and an optional hardware
 * filter. Every failure becomes a FileLoadException. ReadJsonPayload and ReadRfuInt32 both expect
 * the same two-section layout.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ZENBEZA.Utilities;
using UdPluginApi.Data;
using UdPluginApi.Utilities;

internal static class PackageLoader
{
	internal enum FileFormat
	{
		None,
		Ssc,
		Pre,
		Ted
	}

	internal enum ValidationStatus
	{
		Unknown,
		Valid,
		Invalid,
		WrongVersion
	}

	internal static FileFormat DetectFileFormat(string filePath, IUdCdcCipher cdcCipher)
	{
		var buffer = new byte[Math.Max(11, 32)];

		using (var fs = File.OpenRead(filePath)) {
			fs.Read(buffer, 0, buffer.Length);

			// Each header constructor serves only as a test: an exception means no match, and the
			// next format is tried. Ssc is tried before Pre.
			try {
				new FileHeader(buffer);
				return FileFormat.Ssc;
			}
			catch (Exception) {
			}

			try {
				new FileHeader2(buffer);
				return FileFormat.Pre;
			}
			catch (Exception) {
			}
		}

		// Runs after the stream is closed, and only when a cipher is given. Any exception counts
		// as no match.
		try {
			if (cdcCipher != null) {
				var rfuText = cdcCipher.LoadFile(filePath);
				if (!String.IsNullOrWhiteSpace(TextExtractor.ReadRfuJsonString(rfuText))) {
					return FileFormat.Ted;
				}
			}
		}
		catch (Exception) {
		}

		return FileFormat.None;
	}

	internal static ProtectedBlob LoadFileFromPath(IUdFailureLog log, string filePath)
	{
		using (var fs = File.OpenRead(filePath)) {
			return LoadFromStream(log, fs);
		}
	}

	/// <summary>
	/// A failure is logged when logging is on, then rethrown as FileLoadException with the original
	/// as the inner exception.
	/// </summary>
	internal static ProtectedBlob LoadFromStream(IUdFailureLog log, Stream fs)
	{
		try {
			return ProtectedBlob.Load(fs);
		}
		catch (Exception ex) {
			if (log.LogOn) {
				log.Write(String.Format(Devs.UdLog_IR_PanelException, ex));
			}
			throw new FileLoadException(Resources.FileLoad_FileStructureCorrupted, ex);
		}
	}

	internal static PackageFile LoadFileFiltered(IUdFailureLog log, string filePath, Predicate<string> test)
	{
		return LoadPackage(log, () => PackageFile.FileOpen(filePath), test);
	}

	internal static PackageFile LoadStreamFiltered(IUdFailureLog log, Stream fs, Predicate<string> test)
	{
		return LoadPackage(log, () => PackageFile.LoadSeekingFooter(fs), test);
	}

	/// <summary>
	/// The first failing check throws, so each later check runs only on a package that passed the
	/// earlier ones.
	/// </summary>
	private static PackageFile LoadPackage(IUdFailureLog log, Func<PackageFile> open, Predicate<string> test)
	{
		PackageFile rfu;

		try {
			rfu = open();
		}
		catch (Exception ex) {
			if (log.LogOn) {
				log.Write(String.Format(Devs.UdLog_IR_PanelException, open.Method.Name, ex));
			}
			throw new FileLoadException(Resources.FileLoad_FileStructureCorrupted, ex);
		}

		if (!rfu.IsMatch(0x1560, 0x827F, 0xFFFF)) {
			throw new FileLoadException(Resources.FileLoad_FileStructureCorrupted);
		}

		RfuDetails rfuDetails;

		try {
			// Any exception from reading the payload or building RfuDetails becomes a
			// FileLoadException.
			rfuDetails = new RfuDetails(ReadJsonPayload(rfu));
		}
		catch (Exception ex) {
			throw new FileLoadException(Resources.FileLoad_FileStructureCorrupted, ex);
		}

		ValidationStatus status;

		if (!TryReadStatusCode(rfu, out status)) {
			throw new FileLoadException(Resources.FileLoad_FileStructureCorrupted);
		}

		// Only Valid passes. WrongVersion gets its own message; any other value, including one
		// outside the enum, gets the generic one.
		if (status != ValidationStatus.Valid) {
			if (status == ValidationStatus.WrongVersion) {
				throw new FileLoadException(Resources.FileLoad_IR_Panel_wrong_version);
			}
			throw new FileLoadException(Resources.FileLoad_FileStructureCorrupted);
		}

		// A null filter accepts any package. Otherwise at least one hardware identifier must pass
		// it. The message shows model and version, the model alone, or "<unknown>".
		if (test != null && !rfuDetails.GetHardwareIdentifiers().Any(id => test(id))) {
			var model = rfuDetails.GetModel();
			var version1 = rfuDetails.GetVersion();
			var hardwareInfo = !String.IsNullOrWhiteSpace(model) && !String.IsNullOrWhiteSpace(version1) ? model + " v" + version1
				: !String.IsNullOrWhiteSpace(model) ? model
				: "<unknown>";
			throw new FileLoadException(String.Format(Resources.FileLoad_BoardModelDefinition, hardwareInfo));
		}

		return rfu;
	}

	/// <summary>
	/// Needs exactly two sections. Section 0 is kind 0, named CT_100_ plus four digits, with one
	/// chunk at offset 0 of at most 0x2000 bytes. Section 1 is kind 1, with one chunk at 0x60000000
	/// of at least 0x200000 bytes. The trimmed text must start with '{' and end with '}'. Null
	/// means a check failed.
	/// </summary>
	internal static string ReadJsonPayload(PackageFile raw)
	{
		if (raw.CountBlocks() != 2) {
			return null;
		}

		var section = raw[0];
		if (section.GetKind() != 0 || section.GetBlockCount() != 1 || !Regex.IsMatch(section.GetName(), "^CT_100_[0-9]{4}$")) {
			return null;
		}

		var block = section[0];
		if (block.Offset != 0 || block.Size > 0x2000) {
			return null;
		}

		section = raw[1];
		if (section.GetKind() != 1 || section.GetBlockCount() != 1) {
			return null;
		}

		var dataBlock = section[0];
		if (dataBlock.Offset != 0x60000000 || dataBlock.Size < 0x200000) {
			return null;
		}

		string text;

		using (var blockStream = block.OpenRead(true)) {
			using (var reader = new StreamReader(blockStream)) {
				text = reader.ReadToEnd()?.Trim();
			}
		}

		if (String.IsNullOrWhiteSpace(text) || text[0] != '{' || text[text.Length - 1] != '}') {
			return null;
		}

		return text;
	}

	internal static bool TryReadStatusCode(PackageFile raw, out ValidationStatus status)
	{
		int value;
		// On failure the value is 0, so the status is also Unknown.
		var isSuccess = ReadRfuInt32(raw, 0x6000000C, out value);
		status = (ValidationStatus)value;
		return isSuccess;
	}

	private static bool ReadRfuInt32(PackageFile raw, uint address, out int value)
	{
		if (raw.CountBlocks() == 2) {
			var section = raw[1];
			if (section.GetKind() == 1 && section.GetBlockCount() == 1) {
				var block = section[0];
				// All four bytes must lie inside section 1's single chunk. They are read
				// little-endian, so 01 00 00 00 gives 1 (Valid).
				if (address >= block.Offset && address + 4 <= block.Offset + block.Size) {
					var v1 = block[address + 0];
					var v2 = block[address + 1];
					var v3 = block[address + 2];
					var v4 = block[address + 3];
					value = v4 << 24 | v3 << 16 | v2 << 8 | v1;
					return true;
				}
			}
		}

		value = 0;
		return false;
	}
}
