/*
 * Builds and stores a user's permission grid in the UserPermission table. GetUserPermissions first
 * creates a default entry for every site and every customer, paired with each permission whose
 * Type is not None. It then reads the user's stored rows and copies each row's Id and Value onto
 * the defaults it matches by customer, site and permission identifier, using the nested
 * PermissionRecord. Stored rows that match no default are not returned. SaveUserPermissions
 * updates entries that carry a positive Id and inserts the rest, while ClearUserPermissions
 * deletes every row of the user.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ConfigurationConfig.Api;
using ConfigurationConfig.Customers;
using ConfigurationConfig.Models;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using ZalvaRel.Extensions;

    internal sealed partial class UserPermissionRepository : IUserPermissionStore
    {
        private readonly IUdDbConnectionFactory _connectionFactory;

        internal UserPermissionRepository(IUdDbConnectionFactory connectionFactory) => _connectionFactory = connectionFactory;

        /// <summary>
        /// Returns the defaults list itself. Entries that matched a stored row carry that row's Id
        /// and Value, and the rest keep their default values.
        /// </summary>
        IEnumerable<UserPermission> IUserPermissionStore.GetUserPermissions(int userId)
        {
            IEnumerable<UserPermission> list = new List<UserPermission>();
            list = this.CreateDefaultPermissions(userId);
            
            using (IDbConnection connection = this._connectionFactory.CreateConnection())
            {
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = "select Id, UserIdentifier, CustomerIdentifier, SiteIdentifier, PermissionIdentifier, Value from UserPermission where UserIdentifier = @UserIdentifier";
                    command.AddParameter("@UserIdentifier", DbType.Int32).Value = userId;
                    
                    using (IDataReader dataReader = command.ExecuteReader())
                    {
                        while (dataReader.Read())
                        {
                            // Each stored row is wrapped in a PermissionRecord so that its Matches
                            // method can serve as the filter predicate over the defaults.
                            PermissionRecord record = new PermissionRecord();
                            record.Permission = new UserPermission();
                            record.Permission.Id = (int) dataReader["Id"];
                            UserPermission customerPermission = record.Permission;
                            int? nullable;

                            // Database nulls become empty nullables, so customer-level and
                            // site-level rows keep their distinct shape for matching.
                            if (dataReader["CustomerIdentifier"] == DBNull.Value)
                                nullable = new int?();
                            else
                                nullable = new int?((int) dataReader["CustomerIdentifier"]);

                            customerPermission.CustomerIdentifier = nullable;
                            record.Permission.PermissionIdentifier = (int) dataReader["PermissionIdentifier"];
                            UserPermission sitePermission = record.Permission;

                            int? siteIdentifier;

                            if (dataReader["SiteIdentifier"] == DBNull.Value)
                                siteIdentifier = new int?();
                            else
                                siteIdentifier = new int?((int) dataReader["SiteIdentifier"]);

                            sitePermission.SiteIdentifier = siteIdentifier;
                            record.Permission.UserIdentifier = userId;
                            record.Permission.Value = (int) dataReader["Value"];
                            // Every default with the same customer, site and permission identifier
                            // takes the row's Id and Value, and the ToList snapshot is taken
                            // before the entries are changed.
                            foreach (UserPermission userPermission in list.Where<UserPermission>(new Func<UserPermission, bool>(record.Matches)).ToList<UserPermission>())
                            {
                                userPermission.Id = record.Permission.Id;
                                userPermission.Value = record.Permission.Value;
                            }
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Deletes every stored permission of the user in one statement, and failures propagate to
        /// the caller.
        /// </summary>
        void IUserPermissionStore.ClearUserPermissions(int userId)
        {
            using (IDbConnection connection = this._connectionFactory.CreateConnection())
            {
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = "delete from UserPermission where UserIdentifier = @UserIdentifier";
                    command.AddParameter("@UserIdentifier", DbType.Int32).Value = userId;
                    
                    try
                    {
                        command.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// One command object is reused for all permissions and executed once per item; an
        /// exception stops the loop, with earlier items already executed.
        /// </summary>
        void IUserPermissionStore.SaveUserPermissions(IEnumerable<UserPermission> permissions, int userId)
        {
            using (IDbConnection connection = this._connectionFactory.CreateConnection())
            {
                using (IDbCommand command = connection.CreateCommand())
                {
                    foreach (UserPermission userPermission in permissions)
                    {
                        // Clearing first is needed because the same named parameters are added
                        // again on every pass.
                        command.Parameters.Clear();
                        // A positive Id, such as one copied in by GetUserPermissions, marks an
                        // existing row whose Value alone is updated.
                        if (userPermission.Id > 0)
                        {
                            command.CommandText = "update UserPermission set Value = @Value where Id = @Id";
                            command.AddParameter("@Id", DbType.Int32).Value = userPermission.Id;
                        }
                        else
                            command.CommandText = "insert into UserPermission(UserIdentifier, CustomerIdentifier, SiteIdentifier, PermissionIdentifier, Value) values (@UserIdentifier, @CustomerIdentifier, @SiteIdentifier, @PermissionIdentifier, @Value)";

                        // A positive customer id makes the entry customer-level and writes a null
                        // site column. Otherwise the customer column is null and the site id is
                        // written, so at most one of the two is stored. The update text uses only
                        // @Id and @Value, so these parameters matter only for inserts.
                        if (userPermission.CustomerIdentifier.HasValue && userPermission.CustomerIdentifier.GetValueOrDefault() > 0)
                        {
                            command.AddParameter("@CustomerIdentifier", DbType.Int32).Value = userPermission.CustomerIdentifier;
                            command.AddParameter("@SiteIdentifier", DbType.Int32).Value = DBNull.Value;
                        }
                        else
                        {
                            command.AddParameter("@CustomerIdentifier", DbType.Int32).Value = DBNull.Value;
                            command.AddParameter("@SiteIdentifier", DbType.Int32).Value = userPermission.SiteIdentifier;
                        }
                        command.AddParameter("@UserIdentifier", DbType.Int32).Value = userId;
                        command.AddParameter("@PermissionIdentifier", DbType.Int32).Value = userPermission.PermissionIdentifier;
                        command.AddParameter("@Value", DbType.Int32).Value = userPermission.Value;
                        
                        try
                        {
                            command.ExecuteNonQuery();
                        }
                        catch (Exception ex)
                        {
                            throw;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Produces the default grid, site entries first. With 2 sites, 3 customers and 4
        /// permissions whose Type is not None, it returns 2*4 + 3*4 = 20 entries. All customers are
        /// loaded before the site query runs.
        /// </summary>
        private IEnumerable<UserPermission> CreateDefaultPermissions(int userId)
        {
            List<UserPermission> list = new List<UserPermission>();
            List<NameIdPair> allCustomers = CustomerData.GetAllCustomers(_connectionFactory);
            using (IDbConnection connection = this._connectionFactory.CreateConnection())
            {
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = "select Id, SiteIdentifier from Site";
                    using (IDataReader dataReader = command.ExecuteReader())
                    {
                        while (dataReader.Read())
                        {
                            // Only the second column, SiteIdentifier, becomes the entry's site id;
                            // the first column is read and discarded.
                            dataReader.GetInt32(0);
                            int siteId = dataReader.GetInt32(1);
                            
                            foreach (Permission permission in PermissionManager.Items)
                            {
                                // Permissions of type None get no default entry, so stored rows
                                // for them are never returned.
                                if (permission.Type != UdPermissionType.None)
                                {
                                    UserPermission userPermission = new UserPermission();
                                    // Site defaults carry no customer, the same shape
                                    // SaveUserPermissions writes for site-level rows.
                                    userPermission.CustomerIdentifier = new int?();
                                    userPermission.SiteIdentifier = new int?(siteId);
                                    // Only PermissionType is set here, while Matches compares
                                    // PermissionIdentifier.
                                    userPermission.PermissionType = permission.Type;
                                    list.Add(userPermission);
                                }
                            }
                        }
                    }
                }
            }
            
            foreach (NameIdPair nameIdPair in allCustomers)
            {
                foreach (Permission permission in PermissionManager.Items)
                {
                    if (permission.Type != UdPermissionType.None)
                    {
                        UserPermission userPermission = new UserPermission();
                        // Customer defaults carry no site and an Id of 0, so saving them unchanged
                        // takes the insert path.
                        userPermission.CustomerIdentifier = new int?(nameIdPair.Id);
                        userPermission.SiteIdentifier = new int?();
                        userPermission.Id = 0;
                        userPermission.PermissionType = permission.Type;
                        list.Add(userPermission);
                    }
                }
            }
            return (IEnumerable<UserPermission>) list;
        }

        private sealed partial class PermissionRecord
        {
            /// <summary>
            /// The stored row being matched, set right after construction in GetUserPermissions.
            /// </summary>
            public UserPermission Permission;

            public PermissionRecord()
            {
            }

            /// <summary>
            /// A default matches the stored row of the same customer, site and permission.
            /// </summary>
            public bool Matches(UserPermission permission)
            {
                // Nullable == treats two nulls as equal, so a site default with no customer
                // matches only a stored row whose customer column was also null.
                return permission.CustomerIdentifier == Permission.CustomerIdentifier
                    && permission.SiteIdentifier == Permission.SiteIdentifier
                    && permission.PermissionIdentifier == Permission.PermissionIdentifier;
            }
        }
    }
