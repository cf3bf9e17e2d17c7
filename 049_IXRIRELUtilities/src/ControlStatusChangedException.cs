using System;
using System.Security.Permissions;
using System.Runtime.Serialization;
using IXRIREL.Config;

namespace IXRIREL.Utilities
{
	/// <summary>
	/// Exception which notifies the request is failed because the control status is changed from your viewpoint.
	/// </summary>
	[Serializable]
	public partial class ControlStatusChangedException : NotSupportedException, ISerializable
	{
		private ControlState status;

		/// <summary>
		/// Constructs.
		/// </summary>
		[Obsolete("The exception is provided only to remove warning from FxCop analyzer.")]
		public ControlStatusChangedException()
		{}

		/// <summary>
		/// Constructs.
		/// </summary>
		/// <param name="message">Detailed message.</param>
		[Obsolete("The exception is provided only to remove warning from FxCop analyzer.")]
		public ControlStatusChangedException(string message) : base(message)
		{}

		/// <summary>
		/// Constructs.
		/// </summary>
		/// <param name="message">Detailed message.</param>
		/// <param name="innerException">Original exception.</param>
		[Obsolete("The exception is provided only to remove warning from FxCop analyzer.")]
		public ControlStatusChangedException(string message, Exception innerException) : base(message, innerException)
		{}

		/// <summary>
		/// Constructs.
		/// </summary>
		/// <param name="newStatus">Control status which changed.</param>
		public ControlStatusChangedException(ControlState newStatus) : base(Dl500Resources.ControlStatusChanged)
		{
			this.status = newStatus;
		}

		/// <summary>
		/// Deserialization constructor.
		/// </summary>
		/// <param name="info">Serialized data.</param>
		/// <param name="context">Destination.</param>
		protected ControlStatusChangedException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			// Must read the same key and Int16 type that GetObjectData writes.
			this.status = (ControlState)info.GetInt16(StatusKey);
		}

		/// <summary>
		/// Control status which changed.
		/// </summary>
		public ControlState Status
		{
			get { return this.status; }
		}

		/// <summary>
		/// Stores the exception data for serialization.
		/// </summary>
		/// <param name="info">Serialized data.</param>
		/// <param name="context">Destination.</param>
		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			// Stored as short; ControlState values must fit in 16 bits to round trip.
			info.AddValue(StatusKey, (short)this.status);
		}
	}
}
