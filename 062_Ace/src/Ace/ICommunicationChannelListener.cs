using System;

namespace Ace
{
	/// <summary>
	/// Listener for processing data and errors received by communication channel
	/// </summary>
	public interface ICommunicationChannelListener
	{
		/// <summary>
		/// Raised when communication occurred on communication channel
		/// </summary>
		/// <param name="sender">Communication channel</param>
		/// <param name="eventArgs">Event arguments including buffer, offset and count of received data.</param>
		void OnData(object sender, CommunicationChannelDataReceivedEventArgs eventArgs);

		/// <summary>
		/// Raised when exception occurred on communication channel
		/// </summary>
		/// <param name="sender">Communication channel where exception occurred</param>
		/// <param name="eventArgs">Event arguments including exception having detailed information about it</param>
		void OnError(object sender, UnhandledExceptionEventArgs eventArgs);
	}
}
