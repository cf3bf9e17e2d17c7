// ReSharper disable once CheckNamespace

namespace Components.Api.Models
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// One scheduled action. Non-matrix functions use the two flat lists; matrix (door group)
    /// functions use Matrix.
    /// </summary>
    public class Action
    {
        /// <summary>
        /// Gets or sets the index of the action.
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Gets or sets the name of the action.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the id of the action’s function id.
        /// </summary>
        public int FunctionId { get; set; }

        /// <summary>
        /// Gets or sets the list of numbers of corresponding function selected parameters.
        /// </summary>
        public List<int> SelectedParam1 { get; set; }

        /// <summary>
        /// Gets or sets the list of numbers of corresponding function selected subparameters.
        /// </summary>
        public List<int> SelectedParam2 { get; set; }

        /// <summary>
        /// Gets or sets the list of parameter and subparameter pairs for matrix (door group) functions.
        /// </summary>
        public List<IntPair> Matrix { get; set; }
    }
}
