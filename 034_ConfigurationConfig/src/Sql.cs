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
    /// Voting rounds and per-user permission keys are not kept in this database; the permission
    /// types that lead to these statements are not defined for any group here.
    /// </summary>
    internal static class Round
    {
        internal const string DeleteIncompleteRounds = "";
        internal const string PruneForCategory = "";
    }

    internal static class UserData
    {
        internal const string UserId = "UserId";
        internal const string DeletePermissionKey = "";
    }
}
