/// <summary>
/// Hands out a probe created at construction and two flags fixed by the constructor; IsReady
/// returns the first flag and IsConnected the second, so the answers never change after creation.
/// </summary>
internal sealed class ControlContext : IPanelStatusSource
{
	private readonly ConnectionProbe properties;
	private readonly bool _isReady;
	private readonly bool _isSecondaryReady;

	internal ControlContext(bool ready, bool secondaryReady)
	{
		properties = new ConnectionProbe();
		_isReady = ready;
		_isSecondaryReady = secondaryReady;
	}

	ConnectionProbe IPanelStatusSource.GetProbe()
	{
		return properties;
	}

	bool IPanelStatusSource.IsReady()
	{
		return _isReady;
	}

	bool IPanelStatusSource.IsConnected()
	{
		return _isSecondaryReady;
	}
}
