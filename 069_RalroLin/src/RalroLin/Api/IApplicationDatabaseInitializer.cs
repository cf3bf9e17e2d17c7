namespace RalroLin.Api
{
    using System;

    /// <summary>
    /// Represents a component that controls initialization of the database connection.
    /// </summary>
    public interface IApplicationDatabaseInitializer
    {
        /// <summary>
        /// Ensures that the database has been initialized. If it is not then calls the progress
        /// callback regularily until it is. Can call the progress callback any number of times.
        /// The exception object passed to progress callback is the last connection error before
        /// connection attempt has been cancelled.
        /// </summary>
        /// <param name="waitProgress">Function to be called to inform that the initialization has
        /// not yet been completed. A successive connection error is passed.</param>
        void EnsureInitialized(Action<Exception> waitProgress);

        /// <summary>
        /// Subscribes for the event when the database is initialized. If the database is
        /// initialized then it calls the function immediately.
        /// </summary>
        /// <param name="action">An action to be invoked when the initialization is complete.
        /// </param>
        void WhenDbInitialized(Action action);
    }
}
