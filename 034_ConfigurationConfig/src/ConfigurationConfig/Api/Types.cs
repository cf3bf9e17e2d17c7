using System.Collections.Generic;
using UdPluginApi.Data;

namespace ConfigurationConfig.Api
{
    /// <summary>
    /// A name with its database id.
    /// </summary>
    public class NameIdPair
    {
        public NameIdPair(string name, int id)
        {
            Name = name;
            Id = id;
        }

        public string Name { get; }

        public int Id { get; }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// Outcome of a login attempt.
    /// </summary>
    public enum LoginUserResult
    {
        Success,
        InvalidUsername,
        InvalidPassword,
        UserLocked,
        UserAccountExpired
    }

    /// <summary>
    /// Outcome of a password change.
    /// </summary>
    public enum ActionOutcome
    {
        Success,
        ChangeSuccessful = Success,
        InvalidPassword,
        UnauthorizedOldPassword = InvalidPassword,
        UserDeleted,
        UserDoesNotExist = UserDeleted,
        SystemError
    }

    /// <summary>
    /// Which operators a list shows.
    /// </summary>
    public class UserFilter
    {
        public int Category { get; set; }

        public bool Enabled { get; set; }

        public bool AllPanelAccess { get; set; }

        public string Login { get; set; }

        public int CustomerId { get; set; }

        public int? SiteId { get; set; }

        public NameIdPair Customer { get; set; }

        public bool Customers { get; set; }

        public IEnumerable<UdPermissionType> Rights { get; set; } = new UdPermissionType[0];
    }

    public delegate LoginUserResult LoginHandler(string userName, string password);

    public delegate bool ConfirmHandler();

    public delegate ActionOutcome LookupHandler(int? userIdentifier, string oldPassword, string newPassword);
}
