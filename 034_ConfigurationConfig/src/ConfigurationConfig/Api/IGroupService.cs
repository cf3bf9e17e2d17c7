using ConfigurationConfig.Models;
using System.Collections.Generic;

namespace ConfigurationConfig.Api
{
    /// <summary>
    /// Interface for <see cref="Group"/> management.
    /// </summary>
    public interface IGroupService
    {
        /// <summary>
        /// Search for all <see cref="Group"/> instances.
        /// </summary>
        /// <param name="text">
        /// Search criteria.
        /// </param>
        /// <returns>
        /// List of <see cref="Group"/> instances.
        /// </returns>
        IEnumerable<Group> Search(string text);

        /// <summary>
        /// Search for <see cref="Group"/> subgroups.
        /// </summary>
        /// <param name="divisionOf">
        /// Division that owns the subgroup.
        /// </param>
        /// <param name="groupId">
        /// Group identifier passed to the query.
        /// </param>
        /// <returns>
        /// A <see cref="IEnumerable{Group}"/> containing subgroups of the given group.
        /// </returns>
        IEnumerable<Group> GetDivisions(int divisionOf, int groupId);
    }
}
