namespace RalroLin.Api
{
    using System;

    /// <summary>
    /// Defines the type of the executing application.
    /// </summary>
    public interface IAppType
    {
        /// <summary>
        /// Gets an internal name for the client application.
        /// </summary>
        string Value { get; }

        /// <summary>
        /// Gets the type of communication session.
        /// </summary>
        SessionType Type { get; }

        /// <summary>
        /// Gets a value identifing a component that should be assigned to log events.
        /// </summary>
        Guid Component { get; }
    }
}
