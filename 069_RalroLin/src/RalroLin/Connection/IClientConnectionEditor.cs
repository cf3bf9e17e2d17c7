namespace RalroLin.Connection
{
    using System;
    using RalroLin.Api;

    /// <summary>
    /// Represents a connection string editor GUI component.
    /// </summary>
    public interface IClientConnectionEditor
    {
        /// <summary>
        /// Event called whenever something has been changed in the connection editor.
        /// </summary>
        event EventHandler OnChange;

        /// <summary>
        /// Gets a value indicating whether the connection string is valid.
        /// </summary>
        bool IsValid { get; }

        /// <summary>
        /// Gets or sets the connection string edited in the editor.
        /// </summary>
        /// <exception cref="System.ArgumentException">If the scheme isn't right. The connection
        /// string scheme (the part before the colon) determines the connection type.
        /// For instance, TCP client connection strings begins with the "tcpc:" scheme.
        /// Please refer to the <see cref="Ud.Connection" /> for schema values.
        /// </exception>
        Uri ConnectionString { get; set; }

        /// <summary>
        /// Gets or sets whether the connection uses the O/H callback.
        /// </summary>
        bool OHCallback { get; set; }

        /// <summary>
        /// Initializes the editor with the provided default connection values.
        /// </summary>
        /// <param name="defaultParameters">Default connection parameters.</param>
        void Initialize(DefaultParameters defaultParameters);

        /// <summary>
        /// Performs acceptance for the given connection string.
        /// </summary>
        /// <param name="connectionString">A device connection string.</param>
        /// <returns>True, if the connectionString has been accepted, false otherwise.</returns>
        bool Accept(Uri connectionString);
    }
}
