using ConfigurationConfig.Models;

namespace ConfigurationConfig.Api
{
    /// <summary>
    /// Adds, edits and deletes operators through their dialogs.
    /// </summary>
    public interface IUserPresentationService
    {
        int? AddUser(User user, bool isLoggedInOnWebClient, int categorisationSetId);

        bool EditUser(int? userId, bool isLoggedInOnWebClient, int categorisationSetId, out string name);

        bool Delete(int? userId, out string name);
    }
}
