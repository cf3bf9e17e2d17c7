namespace RalroLin.Api
{
    /// <summary>
    /// Defines the panel owner object that is used by the client
    /// application.
    /// </summary>
    public interface IOwnerPanel
    {
        /// <summary>
        /// Gets the controll that owns the selected panel.
        /// </summary>
        string Owner { get; }

        /// <summary>
        /// Gets the name of the selected panel.
        /// </summary>
        string PanelName { get; }
    }
}
