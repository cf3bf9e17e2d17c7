namespace Ace
{
	/// <summary>
	/// Takes any IListener subtype, and neither call returns a success flag.
	/// </summary>
	public interface INotifier
	{
		/// <summary>
		/// Adds the listener.
		/// </summary>
		/// <param name="listener">The listener.</param>
		void AddListener(IListener listener);

		/// <summary>
		/// Removes the listener.
		/// </summary>
		/// <param name="listener">The listener.</param>
		void RemoveListener(IListener listener);
	}
}
