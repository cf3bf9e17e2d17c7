namespace RalroLin.Api
{
    using System;

    /// <summary>
    /// Represents a communication inteface to query application.
    /// </summary>
    public interface IApplicationQuery
    {
        /// <summary>
        /// Executes the application query.
        /// </summary>
        /// <param name="id">Identifier of the command to execute.</param>
        /// <param name="args">Optional arguments to pass to the query.</param>
        /// <returns>Result of the query.</returns>
        string Run(Guid id, string args);
    }
}
