using System;
using UdPluginApi.Data;

namespace ZalvaRel.Export {
	/// <summary>
	/// This class holds definitions for the C4B manager file format.
	/// </summary>
	public class C4BFileFormat : IUdManagerFormatInfo {
		/// <summary>
		/// Characteristic of the file format.
		/// </summary>
		private static readonly Guid C4BFormatIdentifier = new Guid("fa40bc8a-63d4-4b76-99f9-3ceed09b89cd");

		/// <summary>
		/// Returns the identifier of the file format.
		/// </summary>
		Guid IUdManagerFormatInfo.FormatIdentifier { get { return C4BFormatIdentifier; } }

		/// <summary>
		/// Specifies whether the file format is a native C4B.
		/// </summary>
		bool IUdManagerFormatInfo.Native { get { return false; } }

		/// <summary>
		/// Returns a value that determines the description of the file format.
		/// </summary>
		string IUdManagerFormatInfo.Description { get { return ResourceStrings.ResourceText02(); } }

		/// <summary>
		/// Returns a value that determines the filter for selecting files.
		/// </summary>
		string IUdManagerFormatInfo.Filter { get { return "C4B (*.c4b)|*.c4b"; } }
	}
}
