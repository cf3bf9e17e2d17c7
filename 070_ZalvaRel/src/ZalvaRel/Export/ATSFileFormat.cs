using System;
using UdPluginApi.Data;

namespace ZalvaRel.Export
{
	/// <summary>
	/// The panels' native ATS export file.
	/// </summary>
	public class ATSFileFormat : IUdManagerFormatInfo {
		/// <summary>
		/// Identifier of the file format.
		/// </summary>
		public const string FormatGUID = "20f522bc-c831-561b-8b58-a54c708f931f";

		Guid IUdManagerFormatInfo.FormatIdentifier { get { return new Guid(FormatGUID); } }

		bool IUdManagerFormatInfo.Native { get { return true; } }

		string IUdManagerFormatInfo.Description { get { return "ATS"; } }

		string IUdManagerFormatInfo.Filter { get { return "ATS (*.ats)|*.ats"; } }
	}
}
