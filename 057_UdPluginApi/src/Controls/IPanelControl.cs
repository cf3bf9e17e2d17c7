namespace UdPluginApi.Controls
{
    /// <summary>
    /// A control session on a connected panel, started by the families' BeginControl&lt;T&gt;.
    /// </summary>
    public interface IPanelControl
    {
    }
}
