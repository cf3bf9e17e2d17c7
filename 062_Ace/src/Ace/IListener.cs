namespace Ace
{
	/// <summary>
	/// Base of all listeners registered through INotifier.
	/// </summary>
	public interface IListener
	{
	}
}
