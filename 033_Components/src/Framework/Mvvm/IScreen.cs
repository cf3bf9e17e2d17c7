using System;
using System.ComponentModel;

namespace Components.Framework.Mvvm
{
    /// <summary>
    /// Represents a screen capable of activation/deactivation/closing
    /// </summary>
    public interface IScreen : IViewModel, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Raised when ScreenState changes.
        /// </summary>
        event ScreenStateChangedEventHandler ScreenStateChanged;

        /// <summary>
        /// Moves through New, Activated, Deactivated, Closing and Closed.
        /// </summary>
        ScreenState ScreenState { get; }

        /// <summary>
        /// Gets the screen's display name
        /// </summary>
        string DisplayName { get; }

        /// <summary>
        /// Gets or sets the screen's parent
        /// </summary>
        IScreen Parent { get; set; }

        /// <summary>
        /// Gets whether or not this instance is currently active.
        /// </summary>
        bool IsActive { get; }

        /// <summary>
        /// Activates this instance.
        /// </summary>
        void Activate();

        /// <summary>
        /// Deactivates this instance.
        /// </summary>
        void Deactivate();

        /// <summary>
        /// Closes the screen; it goes through Closing to Closed.
        /// </summary>
        void Close();
    }

    /// <summary>
    /// Screen that hosts another screen, as in a window.
    /// </summary>
    public interface IScreenController : IScreen
    {
        /// <summary>
        /// The screen shown inside.
        /// </summary>
        IScreen Screen { get; }
    }
}
