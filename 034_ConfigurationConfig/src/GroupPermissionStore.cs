/*
 * Reads and writes per-group permission flags in the database. Reading first builds a default
 * entry for every group and every permission, then overlays stored rows whose group type,
 * permission type and group id match, copying their id and value. Saving skips group 1, updates
 * entries that already have an id and inserts the rest, reading back the new id on the same
 * connection. A failed update or insert is logged when logging is on, and the loop moves on. After
 * all writes, every update is passed to ApplyPermissionChanges for follow-up changes to users,
 * rounds and panel questions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ConfigurationConfig;
using ConfigurationConfig.Api;
using ConfigurationConfig.Models;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;

internal sealed class GroupPermissionStore : IGroupPermissionStore
{
    private readonly IUdDbConnectionFactory _connectionFactory;
    private readonly IUdFailureLog _failure;
    /// <summary>
    /// Used only to re-save users when a group gains the VotesOverride permission.
    /// </summary>
    private readonly IUserCustomerManager _userDataService;
    private readonly IGroupService _groupService;

    internal GroupPermissionStore(IUdDbConnectionFactory cf, IUdFailureLog failure, IUserCustomerManager ds, IGroupService groupService)
    {
        _connectionFactory = cf;
        _failure = failure;
        _userDataService = ds;
        _groupService = groupService;
    }

    IEnumerable<GroupPermission> IGroupPermissionStore.GetGroupPermissions()
    {
        // The result always has one entry per group per permission, whatever the table holds; a
        // stored row with no matching default is dropped. With 3 groups and 4 permissions, 12
        // entries come back.
        IEnumerable<GroupPermission> defaults = GetDefaultPermissions();
        using (IDbConnection connection = _connectionFactory.CreateConnection())
        {
            using (IDbCommand cmd = connection.CreateCommand())
            {
                cmd.CommandText = Sql.GroupPermission.Select;
                using (IDataReader dr = cmd.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        // The casts expect non-null columns: a DBNull in any of them throws
                        // InvalidCastException and ends the read. Value is read into both Value
                        // and StoredValue, so edits can later be compared with what is stored.
                        GroupPermission storedPermission = new GroupPermission
                        {
                            Id = (int)dr[Sql.GroupPermission.Id],
                            GroupId = (int)dr[Sql.GroupPermission.GroupId],
                            PermissionIdentifier = (int?)dr[Sql.GroupPermission.PermissionType],
                            Value = (int)dr[Sql.GroupPermission.Value],
                            StoredValue = (int)dr[Sql.GroupPermission.Value],
                            GroupName = (string)(dr[Sql.Group.Name])
                        };
                        // defaults is a read-only wrapper over the list from
                        // GetDefaultPermissions. It blocks adding and removing entries but not
                        // changing them, so this loop updates the same objects that are returned.
                        foreach (GroupPermission groupPermission in defaults.Where(x => x.GroupType == storedPermission.GroupType && x.PermissionType == storedPermission.PermissionType && x.GroupId == storedPermission.GroupId))
                        {
                            groupPermission.Id = storedPermission.Id;
                            groupPermission.Value = storedPermission.Value;
                            groupPermission.StoredValue = storedPermission.Value;
                        }
                    }
                }
            }
        }
        return defaults;
    }

    private IEnumerable<GroupPermission> GetDefaultPermissions()
    {
        // Id 0 marks an entry with no stored row yet; SaveGroupPermissions inserts such entries
        // instead of updating them.
        List<GroupPermission> result = new List<GroupPermission>();
        foreach (Group g in _groupService.Get(string.Empty))
        {
            foreach (Permission p in PermissionManager.Items)
            {
                GroupPermission o = new GroupPermission
                {
                    Id = 0,
                    GroupId = g.GroupId,
                    PermissionIdentifier = (int)p.Type
                };

                // Group 1 defaults to granted (1) and every other group to 0. Group 1 is never
                // written on save, so its values come from here unless a stored row already
                // exists.
                o.Value = o.GroupId == 1 ? 1 : 0;
                o.GroupName = g.Name;
                result.Add(o);
            }
        }
        return result.AsReadOnly();
    }

    void IGroupPermissionStore.SaveGroupPermissions(IUserService userService, IEnumerable<GroupPermission> updates)
    {
        using (IDbConnection connection = _connectionFactory.CreateConnection())
        {
            using (IDbCommand cmd = connection.CreateCommand())
            using (IDbCommand cmdInsert = connection.CreateCommand())
            using (IDbCommand cmdId = connection.CreateCommand())
            {
                // The three commands and their parameters are built once and reused for every
                // item; only the parameter values change on each pass.
                cmd.CommandText = Sql.GroupPermission.Update;
                IDbDataParameter paramId = ConnectionExtensions.AddParameter(cmd, Sql.GroupPermission.Id, DbType.Int32);
                IDbDataParameter paramGroupId = ConnectionExtensions.AddParameter(cmd, Sql.GroupPermission.GroupId, DbType.Int32);
                IDbDataParameter paramPermissionType = ConnectionExtensions.AddParameter(cmd, Sql.GroupPermission.PermissionType, DbType.Int32);
                IDbDataParameter paramValue = ConnectionExtensions.AddParameter(cmd, Sql.GroupPermission.Value, DbType.Int32);

                cmdInsert.CommandText = Sql.GroupPermission.Insert;
                IDbDataParameter paramInsertGroupId = ConnectionExtensions.AddParameter(cmdInsert, Sql.GroupPermission.GroupId, DbType.Int32);
                IDbDataParameter paramInsertPermissionType = ConnectionExtensions.AddParameter(cmdInsert, Sql.GroupPermission.PermissionType, DbType.Int32);
                IDbDataParameter paramInsertValue = ConnectionExtensions.AddParameter(cmdInsert, Sql.GroupPermission.Value, DbType.Int32);

                // This reads the id generated by the preceding insert, so it runs on the same
                // connection immediately after cmdInsert.
                cmdId.CommandText = Sql.Shared.LastInsertId;
                foreach (GroupPermission update in updates)
                {
                    //never write updates to the admin group
                    if (update.GroupId == 1)
                    {
                        continue;
                    }

                    // An Id above 0 comes from a stored row or an earlier insert, so the row is
                    // updated. An entry still carrying the default Id 0 is inserted. For example,
                    // group 2 with Id 0 and Value 1 is inserted, then receives its new id, so the
                    // next save updates it.
                    if (update.Id > 0)
                    {
                        paramId.Value = update.Id;
                        paramGroupId.Value = update.GroupId;
                        paramPermissionType.Value = update.PermissionIdentifier;
                        paramValue.Value = update.Value;

                        try
                        {
                            cmd.ExecuteNonQuery();
                            // Both the success and failure paths continue, so a failed update is
                            // never retried as an insert.
                            continue;
                        }
                        catch (Exception ex)
                        {
                            if (_failure.LogOn)
                            {
                                // The logged message formats the whole updates collection, not the
                                // single item that failed.
                                _failure.Write(string.Format(Messages.ExceptionFormatString, updates.ToString(), ex));
                            }
                            continue;
                        }
                    }
                    paramInsertGroupId.Value = update.GroupId;
                    paramInsertPermissionType.Value = update.PermissionIdentifier;
                    paramInsertValue.Value = update.Value;
                    try
                    {
                        cmdInsert.ExecuteNonQuery();
                        object o = cmdId.ExecuteScalar();
                        // Writing the id back matters later: the panel pruning in
                        // ApplyPermissionChanges requires Id > 0. If the insert fails, Id stays 0
                        // and that pruning is skipped.
                        update.Id = Convert.ToInt32(o);
                    }
                    catch (Exception ex)
                    {
                        if (_failure.LogOn)
                        {
                            _failure.Write(string.Format(Messages.ExceptionFormatString, updates.ToString(), ex));
                        }
                    }
                }
            }
        }

        // apply changes
        foreach (GroupPermission permission in updates)
        {
            // Follow-ups run for every item after the database loop, including items whose write
            // failed.
            ApplyPermissionChanges(permission, userService);
        }
    }
    #region Private Members
    /// <summary>
    /// Some permission changes need follow-up changes to stored data.
    /// </summary>
    private void ApplyPermissionChanges(GroupPermission updateTag, IUserService userService)
    {
        // Group 1 is excluded here as it is in the save loop.
        if (updateTag.GroupId == 1)
        {
            return;
        }
        if (updateTag.PermissionType == UdPluginApi.Data.UdPermissionType.VotesOverride)
        {
            // Only a grant counts, meaning the stored value was 0 and the new value is 1. Each
            // user in the group is re-saved, then their permission key row is deleted.
            if (updateTag.StoredValue == 0 && updateTag.Value == 1)
            {
                //adding permission
                IEnumerable<User> users = userService.GetByGroupId(updateTag.GroupId);
                foreach (User u in users)
                {
                    _userDataService.SaveUser(u);
                    DeletePermissionKey(u.Id);
                }
            }
        }
        if (updateTag.PermissionType == UdPluginApi.Data.UdPermissionType.Round)
        {
            // The test passes only when the stored value was 0 and the new value is 1. In that
            // case the group's incomplete rounds are deleted, and any database error is swallowed.
            if (updateTag.StoredValue != updateTag.Value && updateTag.Value == 1 && updateTag.StoredValue == 0)
            {
                //round has been modified
                using (IDbConnection connection = _connectionFactory.CreateConnection())
                {
                    using (IDbCommand cmd = connection.CreateCommand())
                    {
                        cmd.CommandText = Sql.Round.DeleteIncompleteRounds;
                        ConnectionExtensions.AddParameter(cmd, Sql.GroupPermission.GroupId, DbType.Int32).Value = updateTag.GroupId;
                        try
                        {
                            cmd.ExecuteNonQuery();
                        }
                        catch (Exception) { }
                    }
                }
            }

        }
        //if we're panel and permission is being removed remove questions from round that the user no longer has access to
        if (updateTag.Value == 0 && updateTag.Id > 0 && updateTag.GroupType == PermissionGroupType.Panel)
        {
            // Runs when a stored entry (Id > 0) of panel group type is set to 0. The permission
            // identifier and group are passed to PruneForCategory, and errors are swallowed. Each
            // of the three blocks is checked independently for every item.
            using (IDbConnection connection = _connectionFactory.CreateConnection())
            {
                using (IDbCommand cmd = connection.CreateCommand())
                {
                    cmd.CommandText = Sql.Round.PruneForCategory;
                    ConnectionExtensions.AddParameter(cmd, Sql.GroupPermission.PermissionType, DbType.Int32).Value = updateTag.PermissionIdentifier;
                    ConnectionExtensions.AddParameter(cmd, Sql.GroupPermission.GroupId, DbType.Int32).Value = updateTag.GroupId;
                    try
                    {
                        cmd.ExecuteNonQuery();
                    }
                    catch (Exception) { }
                }
            }
        }
    }

    private void DeletePermissionKey(int userId)
    {
        // Opens a separate connection for each user and ignores any failure, so a group of 5 users
        // means 5 connections.
        using (IDbConnection connection = _connectionFactory.CreateConnection())
        {
            using (IDbCommand cmd = connection.CreateCommand())
            {
                cmd.CommandText = Sql.UserData.DeletePermissionKey;
                ConnectionExtensions.AddParameter(cmd, Sql.UserData.UserId, DbType.Int32).Value = userId;
                try
                {
                    cmd.ExecuteNonQuery();
                }
                catch (Exception) { }
            }
        }
    }

    #endregion
}
