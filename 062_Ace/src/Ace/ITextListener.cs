namespace Ace
{
	/// <summary>
	/// Listener requesting ascii text messages. Register to Communicator.
	/// </summary>
	public interface ITextListener : IListener
	{
		/// <summary>
		/// Received event from communicator indicating format error or invalid number of bytes received
		/// </summary>
		/// <param name="device">Sender that received event</param>
		/// <param name="message">Message - never null</param>
		/// <returns>true - message was processed (reset timeouts, ...), false - message was discarded</returns>
		bool Received(ISender device, string message);
	}
}
