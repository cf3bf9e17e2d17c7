using System;

namespace ConfigurationConfig.Api
{
    /// <summary>
    /// Opens the administration views: customers and sites, groups, permissions, activity log and
    /// help.
    /// </summary>
    public interface IPresenterService
    {
        void CleanupActivityLog(int operatorId, Action<int> deleteAdditionalData);

        void ShowActivityReport(string password);

        bool ShowCustomersAndSites(IAuthorizationManager authManager);

        void ShowHelp(string helpFile);

        void ShowOperatorGroups(bool login, int? userId);

        void ShowPermissions(int? userId, int? groupId);
    }
}
