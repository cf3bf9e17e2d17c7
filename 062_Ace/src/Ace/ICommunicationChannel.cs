namespace Ace
{
	/// <summary>
	/// Communication channels (TCP/IP, USB, Serial port, ...)
	/// </summary>
	public interface ICommunicationChannel
	{
		/// <summary>
		/// Writes the specified buffer containing complete message.
		/// </summary>
		/// <param name="buffer">The buffer.</param>
		/// <param name="offset">The offset.</param>
		/// <param name="count">The count.</param>
		void Write(byte[] buffer, int offset, int count);

		/// <summary>
		/// Adds the listener.
		/// </summary>
		/// <param name="listener">The listener.</param>
		/// <returns><c>true</c> on success. <c>false</c> otherwise (already register)</returns>
		bool AddListener(ICommunicationChannelListener listener);

		/// <summary>
		/// Removes the listener.
		/// </summary>
		/// <param name="listener">The listener.</param>
		/// <returns><c>true</c> on success. <c>false</c> otherwise (not registered)</returns>
		bool RemoveListener(ICommunicationChannelListener listener);
	}
}
