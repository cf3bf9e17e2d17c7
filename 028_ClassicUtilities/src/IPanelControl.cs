namespace Classic.Utilities
{
    /// <summary>
    /// A control session on a connected panel, started by BeginControl&lt;T&gt;.
    /// </summary>
    public interface IPanelControl
    {
    }
}
