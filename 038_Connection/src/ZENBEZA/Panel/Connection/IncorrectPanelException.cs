/*
 * Reports a connection to a panel other than the expected one. It carries the panel's model,
 * serial number, firmware version and a nullable language value, with a localized message from
 * CultureResources. The four-argument constructor sets these values, and get-only properties read
 * them. GetObjectData writes them and the protected serialization constructor restores them, using
 * matching keys.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using ZENBEZA.Config;

namespace ZENBEZA.Panel.Connection
{
	[Serializable]
	public class IncorrectPanelException : Exception, ISerializable
	{
		#region fields

		private string _model;
		private string _serialNumber;
		private string _firmwareVersion;
		private int? _language;

		#endregion

		#region .ctor

		[Obsolete("The exception is provided only to remove warning from FxCop analyzer.")]
		public IncorrectPanelException()
		{
		}

		/// <summary>
		/// Unlike the other convenience constructors this one is not obsolete, and it leaves all
		/// four identity properties null.
		/// </summary>
		public IncorrectPanelException(string message) : base(message)
		{
		}

		[Obsolete("The exception is provided only to remove warning from FxCop analyzer.")]
		public IncorrectPanelException(string message, Exception innerException) : base(message, innerException)
		{
		}

		public IncorrectPanelException(string model, string serialNumber, string firmwareVersion, int? language) :
			base(CultureResources.GetString("ZENBEZA_PanelConnection_IncorrectPanelExceptionMessage"))
		{
			_model = model;
			_serialNumber = serialNumber;
			_firmwareVersion = firmwareVersion;
			_language = language;
		}

		protected IncorrectPanelException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			// Strings are read with GetString and the language through a typed GetValue, matching
			// the types passed to AddValue in GetObjectData.
			_model = info.GetString("_model");
			_serialNumber = info.GetString("_serialNumber");
			_firmwareVersion = info.GetString("_firmwareVersion");
			_language = (int?)info.GetValue("_language", typeof(int?));
		}

		#endregion

		#region methods

		public string Model
		{
			get { return _model; }
		}

		public string SerialNumber
		{
			get { return _serialNumber; }
		}

		public string FirmwareVersion
		{
			get { return _firmwareVersion; }
		}

		public int? Language
		{
			get { return _language; }
		}

		/// <summary>
		/// These keys must match the ones read in the serialization constructor, and the base call
		/// keeps the message and inner exception across serialization.
		/// </summary>
		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);

			info.AddValue("_model", _model, typeof(string));
			info.AddValue("_serialNumber", _serialNumber, typeof(string));
			info.AddValue("_firmwareVersion", _firmwareVersion, typeof(string));
			info.AddValue("_language", _language, typeof(int?));
		}

		#endregion
	}
}
