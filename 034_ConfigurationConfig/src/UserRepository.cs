/*
 * Stores and loads user records in SQL Server tables and joins each user to its category, group,
 * permissions, customer and sites. Each public operation opens its own connection from the
 * factory. Add and Update pass one command to SaveUserCategory, so the user row and its category
 * row share a transaction, and they store group, customer and permission data through the other
 * services only after that transaction commits. Reads fill a User from one row and then call
 * LoadUserDetails for the related data. GetUserList also keeps only users that pass MatchesFilter
 * and HasRequiredRights. Duplicate names and rows deleted elsewhere are reported to the operator
 * in Windows Forms message boxes.
 */
using ConfigurationConfig.Api;
using ConfigurationConfig.Models;
using ConfigurationConfig.Properties;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Windows.Forms;

/// <summary>
/// Data access object for user management.
/// </summary>
internal sealed class UserRepository : IUserService
{
    private readonly IUdDbConnectionFactory connectionFactory;
    /// <summary>
    /// Supplies the current time that IsExpired and IsPreExpire compare against the stored
    /// validUntil value.
    /// </summary>
    private readonly IUdEnvironmentInfo environmentInfo;
    /// <summary>
    /// Written to only when a SqlException with number 2627 occurs in Add or Update, and only if
    /// its LogOn flag is set.
    /// </summary>
    private readonly IUdFailureLog failureLog;
    private readonly IUserCustomerManager customerService;
    private readonly IGroupService groupService;
    /// <summary>
    /// Loads a user's own permissions in LoadUserDetails, and Update uses it to clear them when the
    /// user's group changes.
    /// </summary>
    private readonly IUserPermissionStore userPermissionService;
    /// <summary>
    /// Supplies the global group permissions that LoadUserDetails combines with the user's group
    /// into a PermissionSet.
    /// </summary>
    private readonly IGroupPermissionStore groupPermissionProvider;

    #region construction

    /// <summary>
    /// Creates an instance.
    /// </summary>
    internal UserRepository(IUdDbConnectionFactory connectionFactory,
                            IUdEnvironmentInfo environmentInfo,
                            IUdFailureLog failureLog,
                            IUserCustomerManager customerService,
                            IGroupService groupService,
                            IUserPermissionStore userPermissionService,
                            IGroupPermissionStore groupPermissionProvider)
    {
        // Each dependency is stored exactly as passed, with no null checks, so a null one fails
        // only when a method first uses it.
        this.connectionFactory = connectionFactory;
        this.environmentInfo = environmentInfo;
        this.failureLog = failureLog;
        this.customerService = customerService;
        this.groupService = groupService;
        this.userPermissionService = userPermissionService;
        this.groupPermissionProvider = groupPermissionProvider;
    }

    #endregion


    #region private

    /// <summary>
    /// Updates user category.
    /// </summary>
    private bool SaveUserCategory(IDbCommand command, int userId, int category)
    {
        // normal user
        try
        {
            // Category 0 is stored as the absence of a row, which matches the read queries that
            // turn a missing row into 0. So switching a user to 0 deletes the row rather than
            // writing a 0.
            if (category == 0)
            {
                command.CommandText = "DELETE FROM [dbo].[cog_user_category] WHERE [userId] = @userId";
                // The command belongs to the caller, so these statements run on the caller's
                // connection and inside its transaction.
                command.AddParameter("@userId", DbType.Int32).Value = userId;
                command.ExecuteNonQuery();
            }
            else
            {
                command.CommandText = "UPDATE [dbo].[cog_user_category] SET [categoryId] = @categoryId WHERE [userId] = @userId";
                command.AddParameter("@userId", DbType.Int32).Value = userId;
                command.AddParameter("@categoryId", DbType.Int32).Value = category;

                // This is an update-or-insert. Example: a user with no category row who is saved
                // with category 3 gets zero rows from the UPDATE, so the INSERT adds (userId, 3).
                // If a row already exists, the UPDATE changes it and the INSERT is skipped.
                if (command.ExecuteNonQuery() == 0)
                {
                    // there was no record
                    command.CommandText = "INSERT INTO [dbo].[cog_user_category] ([userId], [categoryId]) VALUES (@userId, @categoryId)";
                    // The INSERT reuses the @userId and @categoryId parameters that were added for
                    // the UPDATE.
                    command.ExecuteNonQuery();
                }
            }
            return true;
        }
        catch (Exception)
        {
            // Any exception is turned into false, and Add and Update respond by rolling back their
            // transaction, so the user row is not kept without its category.
            return false;
        }
    }

    /// <summary>
    /// Checks the user is constrained to see an only given customer.
    /// </summary>
    private bool MatchesFilter(User user, UserFilter filter)
    {
        // "Administer customers only" constraint
        if (!user.UserGroupPermissions.Contains(UdPermissionType.UcfgCustManage)
            && filter.CustomerId > 0
            && user.Customer.Details != null)
        {
            // The check applies only when the user lacks customer-management rights, the filter
            // names a customer (CustomerId > 0) and the user has customer details. Users outside
            // any of these conditions fall through to true.
            if (user.Customer.Details.Id != filter.CustomerId)
            {
                // the user is bound to another customer
                return false;
            }

            // "Administer sites belongs to the customer" constraint
            if (!user.UserGroupPermissions.Contains(UdPermissionType.UcfgSiteManage))
            {
                // hide those users that have no permission to the given site of the customer
                if (filter.SiteId != null && !user.UserPermissions.Any(up => up.SiteIdentifier == filter.SiteId))
                {
                    // the user has no permission to the given site
                    return false;
                }
            }
            else
            {
                // the user can see ALL sites of the customer
                return true;
            }
        }
        // Also reached when the user has the right customer but no site restriction rejected them.
        return true;
    }

    /// <summary>
    /// Checks the permission constraints of the user.
    /// </summary>
    private bool HasRequiredRights(User user, UserFilter filter)
    {
        // An empty Rights collection means nothing is required, and every user passes.
        if (filter.Rights.Count() > 0)
        {
            // The requested rights are split by the group PermissionManager assigns them to. A
            // requested right in none of the Global, Admin or Panel groups is not checked at all.
            IEnumerable<UdPermissionType> globalRights = PermissionManager.ItemsByGroup(PermissionGroupType.Global)
                .Where(p => filter.Rights.Contains(p.Type))
                .Select(p => p.Type);
            IEnumerable<UdPermissionType> adminRights = PermissionManager.ItemsByGroup(PermissionGroupType.Admin)
                .Where(p => filter.Rights.Contains(p.Type))
                .Select(p => p.Type);
            // Global and admin rights are both checked only against the permissions that come from
            // the user's group.
            IEnumerable<UdPermissionType> groupRights = globalRights.Concat(adminRights);
            IEnumerable<UdPermissionType> panelRights = PermissionManager.ItemsByGroup(PermissionGroupType.Panel)
                .Where(p => filter.Rights.Contains(p.Type))
                .Select(p => p.Type);

            foreach (UdPermissionType right in groupRights)
            {
                if (!user.UserGroupPermissions.Contains(right))
                {
                    return false;
                }
            }

            foreach (UdPermissionType right in panelRights)
            {
                // A user with access to all panels must hold the panel right through their group.
                // Other users pass if they have operator-editing access, or if any of their own
                // permissions has that type. Example: a panel right requested for a user without
                // all-panel access, without operator-editing access and with no matching own
                // permission makes the method return false.
                if (user.AllPanelAccess)
                {
                    if (!user.UserGroupPermissions.Contains(right))
                    {
                        return false;
                    }
                }
                else if (!user.EditOperatorsAccess && !user.UserPermissions.Any(up => up.PermissionType == right))
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Gets the details of of the specified user in place.
    /// </summary>
    private void LoadUserDetails(User user, bool userHasCustomer, Func<IEnumerable<GroupPermission>> getGlobalPermissions)
    {
        // When userHasCustomer is false, the user's own permissions are skipped and an empty array
        // is set instead, so MatchesFilter's site check and HasRequiredRights' own-permission
        // check then find nothing.
        user.UserPermissions = userHasCustomer ? userPermissionService.GetUserPermissions(user.Id) : new UserPermission[] { };
        user.UserGroup = groupService.GetByUserId(user.Id);
        // The global permissions delegate is called only when the user has a group. A user with no
        // group gets PermissionSet.NoAccess.
        user.UserGroupPermissions = user.UserGroup != null
                                  ? new PermissionSet(getGlobalPermissions(), user.UserGroup)
                                  : PermissionSet.NoAccess;
        user.Customer = customerService.GetUserCustomer(user.Id);
        // Called last, with the user after its permissions, group and customer have been set.
        user.Sites = customerService.GetUserSiteIds(user);
    }
    /// <summary>
    /// Passed as a delegate to LoadUserDetails by GetUserList, so the group permissions are fetched
    /// once for each user read that has a group.
    /// </summary>
    private IEnumerable<GroupPermission> GetGroupPermissions()
    {
        return groupPermissionProvider.GetGroupPermissions();
    }
    #endregion


    #region IUserService

    /// <summary>
    /// Adds an user to the database.
    /// </summary>
    bool IUserService.Add(User user)
    {
        // The connection, the transaction and the command are disposed at the end of the block.
        // Every return path before Commit therefore leaves without committing.
        using (IDbConnection conn = connectionFactory.CreateConnection())
        using (IDbTransaction transaction = conn.BeginTransaction())
        using (IDbCommand command = conn.CreateCommand())
        {
            // The command must be enlisted in the transaction before it executes, and
            // SaveUserCategory inherits this setting because it receives the same command.
            command.Transaction = transaction;

            command.CommandText = "INSERT INTO [dbo].[cog_user] ([name], [hash], [validUntil], [notes],"
                + " [firstname], [lastname], [department], [email], [phone])"
                + " VALUES (@userName, @hash, @validUntil, @notes, @firstname, @lastname, @department, @email, @phone)";

            command.AddParameter("@userName", DbType.String).Value = user.Name;
            command.AddParameter("@hash", DbType.String).Value = user.Hash;
            // A null ValidUntil is sent as DBNull, which stores SQL NULL, meaning the user never
            // expires for IsExpired and IsPreExpire.
            command.AddParameter("@validUntil", DbType.DateTime).Value = ((object)user.ValidUntil) ?? DBNull.Value;
            command.AddParameter("@notes", DbType.String).Value = user.Notes;
            command.AddParameter("@firstname", DbType.String).Value = user.FirstName;
            command.AddParameter("@lastname", DbType.String).Value = user.LastName;
            command.AddParameter("@department", DbType.String).Value = user.Department;
            command.AddParameter("@email", DbType.String).Value = user.Email;
            command.AddParameter("@phone", DbType.String).Value = user.Phone;

            try
            {
                command.ExecuteNonQuery();

                // @@IDENTITY returns the last identity value generated on this connection. The new
                // id is written into user.Id, which SaveUserCategory and the group and customer
                // saves below rely on.
                command.CommandText = "SELECT @@IDENTITY";
                object id = command.ExecuteScalar();
                user.Id = Convert.ToInt32(id);

                if (!SaveUserCategory(command, user.Id, user.Category))
                {
                    transaction.Rollback();
                    return false;
                }

                transaction.Commit();
            }
            catch (SqlException ex)
            {
                // Only a duplicate-key error is logged and shown to the operator. Any other
                // SqlException returns false silently, and exceptions of other types propagate to
                // the caller.
                if (ex.Number == 2627) // violation of PRIMARY KEY constraint
                {
                    if (failureLog.LogOn)
                    {
                        failureLog.Write(string.Format("UserDao.Add-Error[{0}]:{1}", user, ex));
                    }

                    MessageBox.Show(string.Format(Resources.ErrorUserAlreadyExists, user.Name), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                return false;
            }

            // Runs after the commit, outside the transaction, so the new user row stays even if
            // these saves fail.
            groupService.StoreUserGroup(user);

            // A user without customer details gets no customer record here.
            if (user.Customer.Details != null)
            {
                customerService.SaveUserCustomer(user);
            }
        }
        return true;
    }

    /// <summary>
    /// Deletes the collection of specified users from the database.
    /// </summary>
    void IUserService.Delete(IEnumerable<int> userIds)
    {
        // Each id is deleted through the single-id overload, which needs the interface cast
        // because it is implemented explicitly. Each deletion uses its own connection, and because
        // that overload swallows SqlException, a failed id does not stop the loop.
        foreach (int id in userIds)
        {
            (this as IUserService).Delete(id);
        }
    }

    /// <summary>
    /// Deletes the specified user from the database.
    /// </summary>
    void IUserService.Delete(int? userId)
    {
        using (IDbConnection conn = connectionFactory.CreateConnection())
        using (IDbCommand command = conn.CreateCommand())
        {
            // The deletion is done by the stored procedure cog_user_del, and no result is read
            // from it.
            command.CommandText = "cog_user_del";
            command.CommandType = CommandType.StoredProcedure;
            command.AddParameter("@userId", DbType.Int32).Value = userId;

            try
            {
                // A SqlException from the procedure is swallowed, so callers get no sign of
                // whether the user was deleted.
                command.ExecuteNonQuery();
            }
            catch (SqlException)
            {
            }
        }
    }

    /// <summary>
    /// Gets the users of the specified group.
    /// </summary>
    IEnumerable<User> IUserService.GetByGroupId(int? groupId)
    {
        // Category 0 matches users without a category row, because GetUserList maps a missing
        // category to 0.
        UserFilter ufilter = new UserFilter();
        ufilter.Category = 0;
        ufilter.Enabled = false;
        ufilter.AllPanelAccess = true;
        // Users without a group get a null UserGroup in LoadUserDetails, so this predicate skips
        // them.
        return (this as IUserService).GetUserList(ufilter).Where(us => us.UserGroup != null && us.UserGroup.GroupId == groupId);
    }

    /// <summary>
    /// Gets a user by id.
    /// </summary>
    User IUserService.GetById(int? userId)
    {
        // Fields whose column is NULL keep whatever default the new User has.
        User user = new User();
        using (IDbConnection conn = connectionFactory.CreateConnection())
        using (IDbCommand command = conn.CreateCommand())
        {
            command.CommandText = "SELECT [u].[id],"
                + " [u].[name], [u].[hash], [u].[validUntil], [u].[notes],"
                + " [u].[firstname], [u].[lastname], [u].[email], [u].[department], [u].[phone],"
                + " [ucat].[categoryId]"
                + " FROM [dbo].[cog_user] [u]"
                + " LEFT JOIN [dbo].[cog_user_category] [ucat] ON [ucat].[userId]=[u].[id]"
                + " WHERE [u].[id]=@userId";
            command.AddParameter("@userId", DbType.Int32).Value = userId;

            using (IDataReader reader = command.ExecuteReader())
            {
                if (reader.Read())
                {
                    // categoryId comes from the LEFT JOIN and is NULL when the user has no
                    // category row, which is read as category 0.
                    int colOrdCategory = reader.GetOrdinal("categoryId");
                    user.Id = (int)reader["id"];
                    user.Name = (string)reader["name"];
                    user.Hash = (string)reader["hash"];

                    if (reader["validUntil"] != DBNull.Value)
                    {
                        // SpecifyKind only labels the stored value as UTC without converting it,
                        // so the database is assumed to hold UTC times.
                        user.ValidUntil = DateTime.SpecifyKind(Convert.ToDateTime(reader["validUntil"]), DateTimeKind.Utc);
                    }

                    if (reader["notes"] != DBNull.Value)
                    {
                        user.Notes = (string)reader["notes"];
                    }

                    if (reader["firstname"] != DBNull.Value)
                    {
                        user.FirstName = (string)reader["firstname"];
                    }

                    if (reader["lastname"] != DBNull.Value)
                    {
                        user.LastName = (string)reader["lastname"];
                    }

                    if (reader["email"] != DBNull.Value)
                    {
                        user.Email = (string)reader["email"];
                    }

                    if (reader["department"] != DBNull.Value)
                    {
                        user.Department = (string)reader["department"];
                    }

                    if (reader["phone"] != DBNull.Value)
                    {
                        user.Phone = (string)reader["phone"];
                    }
                    user.Category = reader.IsDBNull(colOrdCategory) ? 0 : reader.GetInt32(colOrdCategory);
                }
                else
                {
                    // An unknown id returns null, and no details are loaded.
                    return null;
                }
            }
        }

        // Passes true, so the user's own permissions are always loaded for a single lookup.
        LoadUserDetails(user, true, groupPermissionProvider.GetGroupPermissions);

        return user;
    }

    /// <summary>
    /// Returns with a user by name.
    /// </summary>
    User IUserService.GetByName(string name)
    {
        User user = new User();
        using (IDbConnection conn = connectionFactory.CreateConnection())
        using (IDbCommand command = conn.CreateCommand())
        {
            command.CommandText = "SELECT [u].[id],"
                + " [u].[name], [u].[hash], [u].[validUntil], [u].[notes],"
                + " [u].[firstname], [u].[lastname], [u].[email], [u].[department], [u].[phone],"
                + " [ucat].[categoryId]"
                + " FROM [dbo].[cog_user] [u]"
                + " LEFT JOIN [dbo].[cog_user_category] [ucat] ON [ucat].[userId]=[u].[id]"
                + " WHERE [u].[name]=@userName";
            command.AddParameter("@userName", DbType.String).Value = name;

            using (IDataReader reader = command.ExecuteReader())
            {
                // Only the first matching row is read. The result is null when no user has this
                // name.
                if (reader.Read())
                {
                    int colOrdCategory = reader.GetOrdinal("categoryId");
                    user.Id = (int)reader["id"];
                    user.Name = (string)reader["name"];
                    user.Hash = (string)reader["hash"];

                    if (reader["validUntil"] != DBNull.Value)
                    {
                        user.ValidUntil = DateTime.SpecifyKind(Convert.ToDateTime(reader["validUntil"]), DateTimeKind.Utc);
                    }

                    if (reader["notes"] != DBNull.Value)
                    {
                        user.Notes = (string)reader["notes"];
                    }

                    if (reader["firstname"] != DBNull.Value)
                    {
                        user.FirstName = (string)reader["firstname"];
                    }

                    if (reader["lastname"] != DBNull.Value)
                    {
                        user.LastName = (string)reader["lastname"];
                    }

                    if (reader["email"] != DBNull.Value)
                    {
                        user.Email = (string)reader["email"];
                    }

                    if (reader["department"] != DBNull.Value)
                    {
                        user.Department = (string)reader["department"];
                    }

                    if (reader["phone"] != DBNull.Value)
                    {
                        user.Phone = (string)reader["phone"];
                    }
                    user.Category = reader.IsDBNull(colOrdCategory) ? 0 : reader.GetInt32(colOrdCategory);
                }
                else
                {
                    return null;
                }
            }
        }

        // Loads the same related data as GetById.
        LoadUserDetails(user, true, groupPermissionProvider.GetGroupPermissions);

        return user;
    }

    /// <summary>
    /// Returns with a collection of existing users.
    /// </summary>
    IEnumerable<User> IUserService.GetUserList(UserFilter filter)
    {
        // This method is an iterator, so the query runs only when enumeration starts. The
        // connection and reader stay open until enumeration finishes or the enumerator is
        // disposed, and each new enumeration runs the query again.
        using (IDbConnection conn = connectionFactory.CreateConnection())
        using (IDbCommand command = conn.CreateCommand())
        {
            // The LEFT JOIN maps a missing category row to 0, so category 0 users, which have no
            // row, are returned by this query as well.
            command.CommandText = "SELECT [u].[id],"
                + " [u].[name], [u].[hash], [u].[validUntil], [u].[notes], [u].[department],"
                + " [u].[firstname], [u].[lastname], [u].[email], [u].[phone],"
                + " [ucat].[categoryId]"
                + " FROM [dbo].[cog_user] [u]"
                + " LEFT JOIN [dbo].[cog_user_category] [ucat] ON [ucat].[userId]=[u].[id]"
                + " WHERE ISNULL([ucat].[categoryId], 0)=@category";

            // Only the category is filtered in SQL. The customer, site and rights checks run in
            // memory on each row.
            command.AddParameter("@category", DbType.Int32).Value = filter.Category;

            using (IDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    int colOrdCategory = reader.GetOrdinal("categoryId");
                    User user = new User();
                    user.Id = (int)reader["id"];
                    user.Name = (string)reader["name"];
                    user.Hash = (string)reader["hash"];

                    if (reader["validUntil"] != DBNull.Value)
                    {
                        user.ValidUntil = DateTime.SpecifyKind(Convert.ToDateTime(reader["validUntil"]), DateTimeKind.Utc);
                    }

                    if (reader["notes"] != DBNull.Value)
                    {
                        user.Notes = (string)reader["notes"];
                    }

                    if (reader["firstname"] != DBNull.Value)
                    {
                        user.FirstName = (string)reader["firstname"];
                    }

                    if (reader["lastname"] != DBNull.Value)
                    {
                        user.LastName = (string)reader["lastname"];
                    }

                    if (reader["email"] != DBNull.Value)
                    {
                        user.Email = (string)reader["email"];
                    }

                    if (reader["department"] != DBNull.Value)
                    {
                        user.Department = (string)reader["department"];
                    }

                    if (reader["phone"] != DBNull.Value)
                    {
                        user.Phone = (string)reader["phone"];
                    }
                    user.Category = reader.IsDBNull(colOrdCategory) ? 0 : reader.GetInt32(colOrdCategory);

                    // filter.Customers decides whether the user's own permissions are loaded. This
                    // call happens for every row while the reader is still open.
                    LoadUserDetails(user, filter.Customers, GetGroupPermissions);

                    // check the user is constrained to see an only given customer
                    if (MatchesFilter(user, filter) && HasRequiredRights(user, filter))
                    {
                        yield return user;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns with the name of the given user.
    /// </summary>
    string IUserService.GetUserName(int userId)
    {
        using (IDbConnection conn = connectionFactory.CreateConnection())
        using (IDbCommand command = conn.CreateCommand())
        {
            command.CommandText = "SELECT [u].[name] FROM [dbo].[cog_user] [u] WHERE [id]=@userId";
            command.AddParameter("@userId", DbType.Int32).Value = userId;

            using (IDataReader reader = command.ExecuteReader())
            {
                if (reader.Read())
                {
                    // Returns null when no user has this id.
                    return (string)reader["name"];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Returns true if the validity of the user's credentials are expired.
    /// </summary>
    bool IUserService.IsExpired(int? userId)
    {
        using (IDbConnection conn = connectionFactory.CreateConnection())
        using (IDbCommand command = conn.CreateCommand())
        {
            command.CommandText = "SELECT [u].[validUntil] FROM [dbo].[cog_user] [u] WHERE [id]=@userId";
            command.AddParameter("@userId", DbType.Int32).Value = userId;

            using (IDataReader reader = command.ExecuteReader())
            {
                // A missing user or a NULL validUntil counts as never expiring, so the method
                // returns false.
                if (reader.Read() && reader["validUntil"] != DBNull.Value)
                {
                    // A strict comparison: a user whose validUntil equals the current time is not
                    // yet expired.
                    return DateTime.SpecifyKind(Convert.ToDateTime(reader["validUntil"]), DateTimeKind.Utc) < environmentInfo.GetCurrentTime();
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Returns true if the expire alarm threshold has been reached.
    /// </summary>
    bool IUserService.IsPreExpire(int? userId)
    {
        using (IDbConnection conn = connectionFactory.CreateConnection())
        using (IDbCommand command = conn.CreateCommand())
        {
            command.CommandText = "SELECT [u].[validUntil] FROM [dbo].[cog_user] [u] WHERE [id]=@userId";
            command.AddParameter("@userId", DbType.Int32).Value = userId;

            using (IDataReader reader = command.ExecuteReader())
            {
                if (reader.Read() && reader["validUntil"] != DBNull.Value)
                {
                    // The alarm threshold is validUntil minus MinutesPreExpireAlarm minutes.
                    // Example: with a validUntil of 12:00 and a setting of 30, the threshold is
                    // 11:30, so at 11:45 this returns true. It also stays true after the user has
                    // expired.
                    return DateTime.SpecifyKind(Convert.ToDateTime(reader["validUntil"]) - new TimeSpan(0, (int)AuthorizationParameters.MinutesPreExpireAlarm, 0), DateTimeKind.Utc) < environmentInfo.GetCurrentTime();
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Updates an existing user by specified id.
    /// </summary>
    bool IUserService.Update(User user)
    {
        // The user row and its category share one transaction, but the group, customer and
        // permission saves after the block run without it.
        using (IDbConnection conn = connectionFactory.CreateConnection())
        using (IDbTransaction transaction = conn.BeginTransaction())
        using (IDbCommand command = conn.CreateCommand())
        {
            command.Transaction = transaction;

            command.CommandText = "UPDATE [dbo].[cog_user] SET"
                + " [name]=@userName, [hash]=@userHash, [firstname]=@firstName, [lastname]=@lastName,"
                + " [department]=@department, [email]=@email, [phone]=@phone,"
                + " [validUntil]=@validUntil, [notes]=@notes"
                + " WHERE [id]=@userId";

            command.AddParameter("@userId", DbType.Int32).Value = user.Id;
            command.AddParameter("@userName", DbType.String).Value = user.Name;
            command.AddParameter("@userHash", DbType.String).Value = user.Hash;
            // Empty or null names, department, email and phone are stored as SQL NULL, which the
            // read methods then leave unset on the User.
            command.AddParameter("@firstName", DbType.String).Value = string.IsNullOrEmpty(user.FirstName) ? (object)DBNull.Value : user.FirstName;
            command.AddParameter("@lastName", DbType.String).Value = string.IsNullOrEmpty(user.LastName) ? (object)DBNull.Value : user.LastName;
            command.AddParameter("@department", DbType.String).Value = string.IsNullOrEmpty(user.Department) ? (object)DBNull.Value : user.Department;
            command.AddParameter("@email", DbType.String).Value = string.IsNullOrEmpty(user.Email) ? (object)DBNull.Value : user.Email;
            command.AddParameter("@phone", DbType.String).Value = string.IsNullOrEmpty(user.Phone) ? (object)DBNull.Value : user.Phone;
            command.AddParameter("@validUntil", DbType.DateTime).Value = ((object)user.ValidUntil) ?? DBNull.Value;
            // Notes are stored as an empty string rather than NULL when empty.
            command.AddParameter("@notes", DbType.String).Value = string.IsNullOrEmpty(user.Notes) ? string.Empty : user.Notes;

            try
            {
                // the user may have been removed by another admin
                if (command.ExecuteNonQuery() == 0)
                {
                    // Zero affected rows means no user has this id. The method returns without
                    // committing and without touching the category, group or customer data.
                    MessageBox.Show(string.Format(Resources.UserIsDeleted, user.Name), Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                // Clears the UPDATE's parameters so the command carries only the ones
                // SaveUserCategory adds.
                command.Parameters.Clear();
                if (!SaveUserCategory(command, user.Id, user.Category))
                {
                    transaction.Rollback();
                    return false;
                }

                transaction.Commit();
            }
            catch (SqlException ex)
            {
                // As in Add, only a duplicate-key error (a name already in use) is logged and
                // shown. Other SqlExceptions return false silently.
                if (ex.Number == 2627) // violation of PRIMARY KEY constraint
                {
                    if (failureLog.LogOn)
                    {
                        failureLog.Write(string.Format("UserDao.Update-Error[{0}]:{1}", user, ex));
                    }

                    MessageBox.Show(string.Format(Resources.ErrorUserAlreadyExists, user.Name), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                return false;
            }
        }

        // Runs after the transaction is committed and disposed, so a failure from here on leaves
        // the updated user row and category in place.
        groupService.StoreUserGroup(user);

        if (user.Customer.Details != null)
        {
            // Users with customer details save their customer link, and all other users go through
            // SaveUser.
            customerService.SaveUserCustomer(user);
        }
        else
        {
            customerService.SaveUser(user);
        }

        // the group of this user is changed, so the user's own permissions are cleared
        if (user.UserGroup.Changed)
        {
            // Clearing happens after the new group has been stored. The user's own permissions are
            // removed only when the group object reports a change.
            userPermissionService.ClearUserPermissions(user.Id);
        }
        return true;
    }

    #endregion
}
