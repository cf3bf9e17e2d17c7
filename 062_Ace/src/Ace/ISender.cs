using System;

namespace Ace
{
	/// <summary>
	/// Interface for send and receive messages from TCP/IP, ... device
	/// </summary>
	public interface ISender
	{
		/// <summary>
		/// Sends message to the device and returns register in Stream of received bytes.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="timeout">The timeout [ms]. Value is passed from method calls like Load, Save from Builder.</param>
		/// <param name="retries">The retries. Value is passed from method calls like Load, Save from Builder.</param>
		/// <param name="callback">The callback for completion free implementation</param>
		/// <param name="state">The call state. Users may require additional state object to associated with call</param>
		/// <returns>The message (reply) - always valid.</returns>
		IAsyncResult BeginSend(IMessage message, int timeout, int retries, AsyncCallback callback, object state);

		/// <summary>
		/// Ends the corresponding BeginSend operation
		/// </summary>
		/// <param name="asyncResult">The async result, the same as returned from the corresponding BeginSend operation</param>
		/// <returns>Received message (or exception is thrown)</returns>
		IMessage EndSend(IAsyncResult asyncResult);
	}
}
