/// <summary>
/// The statements and column names of the group permissions.
/// </summary>
internal static class Sql
{
    internal static class GroupPermission
    {
        internal const string Id = "Id";
        internal const string GroupId = "GroupId";
        internal const string PermissionType = "PermissionType";
        internal const string Value = "Value";

        internal const string Select =
            "SELECT gp.Id, gp.GroupId, gp.PermissionType, gp.Value, g.Name FROM GroupPermission gp INNER JOIN dbo.Groups g ON g.GroupId = gp.GroupId";

        internal const string Update = "UPDATE GroupPermission SET GroupId = @GroupId, PermissionType = @PermissionType, Value = @Value WHERE Id = @Id";

        internal const string Insert = "INSERT INTO GroupPermission (GroupId, PermissionType, Value) VALUES (@GroupId, @PermissionType, @Value)";
    }

    internal static class Group
    {
        internal const string Name = "Name";
    }

    internal static class Shared
    {
        internal const string LastInsertId = "SELECT SCOPE_IDENTITY()";
    }

    /// <summary>
    /// The follow-ups of a group's permission change on its operators' own (per-site) permissions:
    /// a round granted drops the rows that grant nothing, a panel permission taken away drops that
    /// permission of every site.
    /// </summary>
    internal static class Round
    {
        internal const string DeleteIncompleteRounds =
            "DELETE FROM UserPermission WHERE Value = 0 AND UserIdentifier IN (SELECT UserId FROM dbo.UsersGroups WHERE GroupId = @GroupId)";
        internal const string PruneForCategory =
            "DELETE FROM UserPermission WHERE PermissionIdentifier = @PermissionType AND UserIdentifier IN (SELECT UserId FROM dbo.UsersGroups WHERE GroupId = @GroupId)";
    }

    /// <summary>
    /// An operator whose group overrides its own permissions loses them.
    /// </summary>
    internal static class UserData
    {
        internal const string UserId = "UserId";
        internal const string DeletePermissionKey = "DELETE FROM UserPermission WHERE UserIdentifier = @UserId";
    }
}
