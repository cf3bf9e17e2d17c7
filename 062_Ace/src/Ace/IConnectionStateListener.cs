namespace Ace
{
	/// <summary>
	/// Interface for monitoring connection to the device
	/// </summary>
	/// <remarks>Register to this interface if you need to monitor connection to the device, like TCP/IP, Norm, ...</remarks>
	public interface IConnectionStateListener : IListener
	{
		/// <summary>
		/// The connection state to the device has been changed.
		/// </summary>
		/// <param name="device">The device.</param>
		/// <param name="online">if set to <c>true</c> [online].</param>
		void ConnectionState(ISender device, bool online);
	}
}
