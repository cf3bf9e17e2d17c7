namespace RalroLin.Api
{
    using System.Collections.Generic;

    /// <summary>
    /// Defines the supproted UI language collection component.
    /// </summary>
    public interface ISupportedUILanguages : IEnumerable<string>
    {
        /// <summary>
        /// Determines whether a given language is supported.
        /// </summary>
        /// <param name="item">The language to test.</param>
        /// <returns>True if the language is supported, false otherwise.</returns>
        bool Contains(string item);
    }
}
