/*
 * Signals that access was not granted when connecting, and adds no state beyond the base
 * exception; only the message-and-inner-exception constructor is not marked obsolete.
 */
using System;
using System.Runtime.Serialization;

namespace ZENBEZA.Panel.Connection
{
	[Serializable]
	public class NoAccessOnConnectException : Exception, ISerializable
	{
		#region .ctor

		[Obsolete("The exception is provided only to remove warning from FxCop analyzer.")]
		public NoAccessOnConnectException()
		{
		}

		[Obsolete("The exception is provided only to remove warning from FxCop analyzer.")]
		public NoAccessOnConnectException(string message) : base(message)
		{
		}

		public NoAccessOnConnectException(string message, Exception innerException) : base(message, innerException)
		{
		}

		/// <summary>
		/// Restores only the base exception state, since this type has no fields of its own.
		/// </summary>
		protected NoAccessOnConnectException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		#endregion
	}
}
