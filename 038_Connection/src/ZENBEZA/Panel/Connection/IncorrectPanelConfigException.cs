/*
 * Reports a panel whose configuration values do not match what is expected. It carries four
 * reported settings as nullable integers, together with a localized message from CultureResources.
 * The values are set once by the four-value constructor and exposed through get-only properties.
 * GetObjectData and the protected constructor carry them across serialization and must agree on
 * each key name.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using ZENBEZA.Config;

namespace ZENBEZA.Panel.Connection
{
	[Serializable]
	public class IncorrectPanelConfigException : Exception, ISerializable
	{
		#region readonly fields

		/// <summary>
		/// Each of these stays null when an obsolete constructor is used, because only the
		/// four-value constructor assigns them.
		/// </summary>
		private readonly int? _duress;
		private readonly int? _pinLength;
		private readonly int? _zoneScheme;
		private readonly int? _cdc4mode;

		#endregion

		#region .ctor

		[Obsolete("The exception is provided only to remove warning from FxCop analyzer.")]
		public IncorrectPanelConfigException()
		{
		}

		[Obsolete("The exception is provided only to remove warning from FxCop analyzer.")]
		public IncorrectPanelConfigException(string message) : base(message)
		{
		}

		[Obsolete("The exception is provided only to remove warning from FxCop analyzer.")]
		public IncorrectPanelConfigException(string message, Exception innerException) : base(message, innerException)
		{
		}

		/// <summary>
		/// The message comes from a resource key lookup, so callers cannot supply their own text;
		/// any of the four arguments may be null.
		/// </summary>
		public IncorrectPanelConfigException(int? duress, int? pinLength, int? zoneScheme, int? cdc4mode)
			: base(CultureResources.GetString("ZENBEZA_PanelConnection_IncorrectPanelConfigExceptionMessage"))
		{
			_duress = duress;
			_pinLength = pinLength;
			_zoneScheme = zoneScheme;
			_cdc4mode = cdc4mode;
		}

		protected IncorrectPanelConfigException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			_duress = (int?)info.GetValue("_duress", typeof(int?));
			_pinLength = (int?)info.GetValue("_pinLength", typeof(int?));
			_zoneScheme = (int?)info.GetValue("_zoneScheme", typeof(int?));
			// The key is "_cdcMode", not the field name, and it must match the key written in
			// GetObjectData; a missing key makes GetValue throw during deserialization.
			_cdc4mode = (int?)info.GetValue("_cdcMode", typeof(int?));
		}

		#endregion

		#region methods

		public int? Duress
		{
			get { return _duress; }
		}

		public int? PinLength
		{
			get { return _pinLength; }
		}

		public int? ZoneScheme
		{
			get { return _zoneScheme; }
		}

		public int? CDC4Mode
		{
			get { return _cdc4mode; }
		}

		/// <summary>
		/// LinkDemand requires the immediate caller to hold the serialization formatter permission;
		/// the base call stores the message and inner exception before the four typed values are
		/// added.
		/// </summary>
		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);

			info.AddValue("_duress", Duress, typeof(int?));
			info.AddValue("_pinLength", PinLength, typeof(int?));
			info.AddValue("_zoneScheme", ZoneScheme, typeof(int?));
			info.AddValue("_cdcMode", CDC4Mode, typeof(int?));
		}

		#endregion
	}
}
