// ReSharper disable once CheckNamespace
namespace Components.Api.Models
{
    /// <summary>
    /// One parameter and sub-parameter pair in a matrix action; a zero on either side does not
    /// count as a selection.
    /// </summary>
    public class IntPair
    {
        /// <summary>
        /// Gets or sets the selected parameter.
        /// </summary>
        public int SelectedParam1 { get; set; }

        /// <summary>
        /// Gets or sets the selected subparameter.
        /// </summary>
        public int SelectedParam2 { get; set; }
    }
}
