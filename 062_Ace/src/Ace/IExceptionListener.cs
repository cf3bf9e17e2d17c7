using System;

namespace Ace
{
	/// <summary>
	/// Device driver or core exception listener
	/// </summary>
	/// <remarks>Register to this interface if you need to monitor core or device driver internal implementation</remarks>
	public interface IExceptionListener : IListener
	{
		/// <summary>
		/// Exception raised
		/// </summary>
		/// <param name="device">The device.</param>
		/// <param name="exception">The exception.</param>
		void ExceptionRaised(ISender device, Exception exception);
	}
}
