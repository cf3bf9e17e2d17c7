using System;
using ZENBEZA.CommandControl;

/// <summary>
/// Event arguments carrying service actions.
/// </summary>
internal sealed class ServiceActionEventArgs : EventArgs
{
    #region Fields

    /// <summary>
    /// Service actions.
    /// </summary>
    private ServiceActions actions;

    #endregion

    #region Constructors and destructors

    /// <summary>
    /// Initializes a new instance of the <see cref="ServiceActionEventArgs"/> class.
    /// </summary>
    /// <param name="actions">Service actions.</param>
    internal ServiceActionEventArgs(ServiceActions actions)
    {
        // The constructor goes through the setter, so both paths store the value the same way.
        this.SetActions(actions);
    }

    #endregion

    #region Methods

    /// <summary>
    /// Gets the service actions.
    /// </summary>
    /// <returns>The service actions.</returns>
    internal ServiceActions GetActions()
    {
        return this.actions;
    }

    /// <summary>
    /// Sets the service actions.
    /// </summary>
    /// <param name="value">The service actions.</param>
    internal void SetActions(ServiceActions value)
    {
        // The actions can be replaced after construction. All handlers of one event share this
        // instance, so handlers that run later see the replacement.
        this.actions = value;
    }

    #endregion
}
