/*
 * Reads and writes user groups in dbo.Groups and the user-to-group links in dbo.UsersGroups
 * through ADO.NET commands, creating a new connection from the factory for each call. Removal is a
 * soft delete that sets IfNotActive, which Get and GetByPermission filter out but GetById and
 * GetByUserId do not. The two list queries are iterators, so their SQL runs only when the caller
 * enumerates. Duplicate-key failures on Add and Update are logged when logging is on and shown in
 * a message box; Add, Delete, Update and StoreUserGroup also catch other SQL errors, and only Add
 * and Delete report failure through a return value.
 */
using ConfigurationConfig.Api;
using ConfigurationConfig.Models;
using ConfigurationConfig.Properties;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using ZalvaRel.Extensions;

internal sealed class GroupService : IGroupService
{
    private readonly IUdDbConnectionFactory _dbConnectionFactory;
    private readonly IUdFailureLog _failureLog;

    internal GroupService(IUdDbConnectionFactory dbConnectionFactory, IUdFailureLog failureLog)
    {
        _dbConnectionFactory = dbConnectionFactory;
        _failureLog = failureLog;
    }

    /// <summary>
    /// Returns true when the insert runs; any SqlException yields false, but only error 2627, SQL
    /// Server's unique-key violation, is logged and shown, so other database failures return false
    /// without a message.
    /// </summary>
    bool IGroupService.Add(Group group)
    {
        using (var connection = _dbConnectionFactory.CreateConnection())
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = "INSERT INTO dbo.Groups (Name, Notes) VALUES (@name, @notes)";

                command.AddParameter("@name", DbType.String).Value = group.Name;
                // Null and empty Notes both become NULL in the table, so reading the group back
                // gives null Notes.
                command.AddParameter("@notes", DbType.String).Value = 
                    string.IsNullOrEmpty(group.Notes) ? (object)DBNull.Value : group.Notes;

                try
                {
                    command.ExecuteNonQuery();
                    return true;
                }
                catch (SqlException ex)
                {
                    if (ex.Number == 2627)
                    {
                        if (_failureLog.LogOn)
                        {
                            _failureLog.Write($"Error addition group: {group}. Error: {ex}");
                        }
                        MessageBox.Show(
                            string.Format(Resources.ErrorGroupAlreadyExists, group.Name),
                            Resources.ErrorTitle,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                    }
                    return false;
                }
            }
        }
    }
    /// <summary>
    /// Marks the group inactive instead of deleting the row, so its UsersGroups links stay and
    /// IsAssigned still counts them. True is returned even when no row has that id, because the
    /// affected count is ignored; only a SqlException gives false.
    /// </summary>
    bool IGroupService.Delete(int id)
    {
        using (var connection = _dbConnectionFactory.CreateConnection())
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = "UPDATE dbo.Groups SET IfNotActive = 1 WHERE GroupId = @GrpID";

                command.AddParameter("@GrpID", DbType.Int32).Value = id;

                try
                {
                    command.ExecuteNonQuery();
                    return true;
                }
                catch (SqlException)
                {
                    return false;
                }
            }
        }
    }

    /// <summary>
    /// As an iterator, this creates the connection on the first MoveNext and keeps it and the
    /// reader open until enumeration finishes or the enumerator is disposed.
    /// </summary>
    IEnumerable<Group> IGroupService.Get(string name)
    {
        using (var connection = _dbConnectionFactory.CreateConnection())
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText =
@"SELECT GroupId,
         Name,
         Notes
    FROM dbo.Groups
   WHERE IfNotActive = 0
     AND ((@name IS NULL)
      OR (Name LIKE @name COLLATE SQL_Latin1_General_CP1251_CI_AS))
ORDER BY Name";

                // A null or empty name lists every active group; otherwise it is wrapped for a
                // contains match under a case-insensitive collation, so "adm" becomes "%adm%" and
                // matches "Admins".
                command.AddParameter("@name", DbType.String).Value =
                     string.IsNullOrEmpty(name) ? (object)DBNull.Value : $"%{name}%";

                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        yield return new Group
                        {
                            GroupId = (int)reader["GroupId"],
                            Name = (string)reader["Name"],
                            Notes = reader["Notes"] == DBNull.Value ? null : ((string)reader["Notes"])
                        };
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the group with that id whether active or not, or null when no row matches; Notes
    /// stays null when the column is NULL.
    /// </summary>
    Group IGroupService.GetById(int? id)
    {
        using (var connection = _dbConnectionFactory.CreateConnection())
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText =
@"SELECT GroupId,
         Name,
         Notes
    FROM dbo.Groups
   WHERE GroupId = @groupId";
                // id.Value throws InvalidOperationException when id is null, before any query
                // runs.
                command.AddParameter("@groupId", DbType.Int32).Value = id.Value;

                using (var reader = command.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        Group group = new Group();
                        group.GroupId = (int)reader["GroupId"];
                        group.Name = (string)reader["Name"];
                        if (reader["Notes"] != DBNull.Value)
                            group.Notes = (string)reader["Notes"];

                        return group;
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Lazily yields active groups, ordered by name, that satisfy the Access and permission
    /// conditions in the query; as with Get, nothing executes until enumeration starts.
    /// </summary>
    IEnumerable<Group> IGroupService.GetByPermission(UdPermissionType permissionType, int permissionId)
    {
        using (var connection = _dbConnectionFactory.CreateConnection())
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText =
@"SELECT GroupId,
         Name,
         Notes
    FROM dbo.Groups
   WHERE (Access LIKE '%'+CAST(@permissionType AS CHAR)+'%')
     AND (((CAST(@permissionType AS CHAR) IN ('F', 'Y') AND (CAST(CAST(@permissionId AS CHAR) AS INT) = 0))
      OR (CAST(@permissionType AS CHAR) = 'L' AND (CAST(CAST(@permissionId AS CHAR) AS INT) = 0))
      OR (CAST(@permissionType AS CHAR) IN ('F','L','M','M') AND (CAST(CAST(@permissionId AS CHAR) AS INT) > 0)))
          AND (IfNotActive = 0))
ORDER BY Name";
                // The enum is bound as its integer value, and the query casts both parameters to
                // CHAR before comparing.
                command.AddParameter("@permissionType", DbType.Int32).Value = (int)permissionType;
                command.AddParameter("@permissionId", DbType.Int32).Value = permissionId;
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        yield return new Group
                        {
                            GroupId = (int)reader["GroupId"],
                            Name = (string)reader["Name"],
                            Notes = reader["Notes"] == DBNull.Value ? null : (string)reader["Notes"]
                        };
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the user's link row joined with its group, or null when the user has no link;
    /// inactive groups are not excluded.
    /// </summary>
    Group IGroupService.GetByUserId(int userId)
    {
        using (var connection = _dbConnectionFactory.CreateConnection())
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText =
@"SELECT UsG.Id,
         GR.Name,
         GR.GroupId,
         GR.Notes
    FROM dbo.Groups GR JOIN
         dbo.UsersGroups UsG ON GR.GroupId = UsG.GroupId
   WHERE UsG.UserId = @userId";
                command.AddParameter("@userId", DbType.Int32).Value = userId;

                using (var reader = command.ExecuteReader())
                {
                    // Only the first row is read, so a user linked to several groups gets
                    // whichever row the server returns first, since the query has no ORDER BY.
                    if (reader.Read())
                    {
                        Group group = new Group();
                        // сохраняется идентификатор из таблицы UsersGroups,
                        // он нужен для обновления записи.
                        group.Id = (int)reader["Id"];
                        group.Name = (string)reader["Name"];
                        group.GroupId = (int)reader["GroupId"];
                        if (reader["Notes"] != DBNull.Value)
                            group.Notes = (string)reader["Notes"];

                        return group;
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// True when at least one UsersGroups row refers to the group: a count of 3 gives true, 0 gives
    /// false.
    /// </summary>
    bool IGroupService.IsAssigned(int id)
    {
        using (var connection = _dbConnectionFactory.CreateConnection())
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = "SELECT COUNT(*) FROM dbo.UsersGroups WHERE GroupID = @groupID";
                command.AddParameter("@groupID", DbType.Int32).Value = id;

                return Convert.ToInt32(command.ExecuteScalar()) > 0;
            }
        }
    }

    /// <summary>
    /// Writes the user's group link: an existing link row (UserGroup.Id &gt; 0) is repointed to the
    /// new GroupId, otherwise a row is inserted and the value read back is stored in UserGroup.Id,
    /// so the next call updates instead of inserting again. Nothing is written when UserGroup is
    /// null.
    /// </summary>
    void IGroupService.StoreUserGroup(User user)
    {
        if (user.UserGroup == null)
        {
            return;
        }

        using (var connection = _dbConnectionFactory.CreateConnection())
        {
            using (var command = connection.CreateCommand())
            {
                // Both branches run in one transaction that is committed only if every statement
                // succeeds; a SqlException rolls it back and is swallowed, leaving the caller no
                // signal.
                using (var transaction = connection.BeginTransaction())
                {
                    try
                    {
                        // The command has to carry the transaction because the connection has one
                        // open; the same command object is reused for every statement below.
                        command.Transaction = transaction;

                        // для обновления записи требуется сохраняемый Id (таблицы dbo.UsersGroups),
                        // соответствующий связующему полю (UserId) пользователя.
                        if (user.UserGroup.Id > 0)
                        {
                            command.CommandText = "UPDATE dbo.UsersGroups SET GroupID = @groupID WHERE ID = @id";
                            command.AddParameter("@id", DbType.Int32).Value = user.UserGroup.Id;
                            command.AddParameter("@groupID", DbType.Int32).Value = user.UserGroup.GroupId;

                            command.ExecuteNonQuery();
                        }
                        else
                        {
                            command.CommandText = "INSERT INTO dbo.UsersGroups(UserId, GroupId) VALUES (@userId, @groupId)";
                            command.AddParameter("@userId", DbType.Int32).Value = user.Id;
                            command.AddParameter("@groupId", DbType.Int32).Value = user.UserGroup.GroupId;

                            command.ExecuteNonQuery();

                            command.CommandText = "select SCOPE_IDENTITY()";
                            object i = command.ExecuteScalar();
                            user.UserGroup.Id = Convert.ToInt32(i);
                        }
                        transaction.Commit();
                    }
                    catch (SqlException)
                    {
                        transaction.Rollback();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Renames the group and replaces its Notes, with empty Notes stored as NULL; the row is
    /// matched by GroupId whether active or not.
    /// </summary>
    void IGroupService.Update(Group group)
    {
        using (var connection = _dbConnectionFactory.CreateConnection())
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = 
@"UPDATE dbo.Groups
   SET Name = @name, Notes = @notes
 WHERE GroupId = @GroupID";

                command.AddParameter("@name", DbType.String).Value = group.Name;
                command.AddParameter("@notes", DbType.String).Value =
                    string.IsNullOrEmpty(group.Notes) ? (object)DBNull.Value : group.Notes;
                command.AddParameter("@GroupID", DbType.Int32).Value = group.GroupId;

                try
                {
                    command.ExecuteNonQuery();
                }
                catch (SqlException ex)
                {
                    // Only a duplicate-key error (2627) is logged and shown, here with an empty
                    // caption; any other SqlException is swallowed, and the method has no return
                    // value to report it.
                    if (ex.Number == 2627)
                    {
                        if (_failureLog.LogOn)
                        {
                            _failureLog.Write($"Error update for group: {group}. Error: {ex}");
                        }
                        MessageBox.Show(
                            string.Format(Resources.ErrorGroupAlreadyExists, group.Name),
                            string.Empty,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                    }
                }
            }
        }
    }
}
