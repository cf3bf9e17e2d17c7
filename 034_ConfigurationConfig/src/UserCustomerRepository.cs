/*
 * Reads and writes a user's link to a customer in the UserCustomer table and works out which site
 * ids that user may reach. Each method opens its own connection and one command from the injected
 * factory, so calls share no state beyond that factory. GetUserCustomer fills the UserCustomer
 * object. SaveUserCustomer later updates that object's row by its Id, or inserts a new row.
 * GetUserSiteIds reads the same object, together with the user's permissions, to choose between
 * all of a customer's sites and a subset taken from those permissions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using ConfigurationConfig.Api;
using ConfigurationConfig.Customers;
using ConfigurationConfig.Models;
using UdPluginApi.Framework;
using ZalvaRel.Extensions;

    /// <summary>
    /// Implements IUserCustomerManager explicitly, so its methods are reached only through that
    /// interface.
    /// </summary>
    internal sealed class UserCustomerRepository : IUserCustomerManager
    {
        private readonly IUdDbConnectionFactory _connectionFactory;

        internal UserCustomerRepository(IUdDbConnectionFactory connectionFactory) => _connectionFactory = connectionFactory;

        void IUserCustomerManager.SaveUser(User user)
        {
            // A user with no customer link leaves the table untouched; otherwise every
            // UserCustomer row for this user id is deleted.
            if (user.Customer == null)
                return;
            using (IDbConnection connection = _connectionFactory.CreateConnection())
            {
                using (IDbCommand command = connection.CreateCommand())
                {
                    try
                    {
                        command.CommandText = "delete from UserCustomer where UserIdentifier = @UserIdentifier";
                        command.AddParameter("@UserIdentifier", DbType.Int32).Value = user.Id;
                        command.ExecuteNonQuery();
                        // Clearing the reference after the delete keeps the object in step with
                        // the table, so a later SaveUserCustomer on this user returns early.
                        user.Customer = (UserCustomer) null;
                    }
                    catch (SqlException ex)
                    {
                        throw;
                    }
                }
            }
        }

        UserCustomer IUserCustomerManager.GetUserCustomer(int? userId)
        {
            using (IDbConnection connection = _connectionFactory.CreateConnection())
            {
                using (IDbCommand command = connection.CreateCommand())
                {
                    // The left outer join keeps the link row even when no Customer row matches its
                    // CustomerIdentifier.
                    command.CommandText = @"select UserCustomer.Id as UserCustomerId, UserCustomer.CustomerIdentifier, UserCustomer.AllSites, Customer.CustomerName
                        from UserCustomer
                        left outer join Customer on Customer.CustomerIdentifier = UserCustomer.CustomerIdentifier
                        where UserIdentifier = @UserIdentifier";
                    command.AddParameter("@UserIdentifier", DbType.Int32).Value = userId;
                    using (IDataReader dataReader = command.ExecuteReader())
                    {
                        // Only the first matching row is read; when none exists, a new default
                        // UserCustomer is returned instead of null.
                        if (dataReader.Read())
                            return new UserCustomer()
                            {
                                Id = new int?((int) dataReader["UserCustomerId"]),
                                AllSites = (bool) dataReader["AllSites"],
                                Details = new NameIdPair((string) dataReader["CustomerName"], (int) dataReader["CustomerIdentifier"])
                            };
                    }
                }
            }
            return new UserCustomer();
        }

        /// <summary>
        /// Expects user.Customer to be non-null, since it is dereferenced without a check.
        /// </summary>
        List<int> IUserCustomerManager.GetUserSiteIds(User user)
        {
            List<NameIdPair> allSites = SiteData.GetAllSites(_connectionFactory);
            List<SiteParenCustomer> parenCustomerList = CustomerData.GetCustomerSites(_connectionFactory, allSites);
            
            // Without customer Details every customer's sites remain; with them the list narrows
            // to sites whose CustomerId equals the user's customer id.
            if (user.Customer.Details != null)
                parenCustomerList = parenCustomerList.Where<SiteParenCustomer>((Func<SiteParenCustomer, bool>) (site => site.CustomerId == user.Customer.Details.Id)).ToList<SiteParenCustomer>();
            
            // The set removes duplicate site ids, so sites 3, 5, 5 become {3, 5}.
            HashSet<int> siteIds = new HashSet<int>(parenCustomerList.Select<SiteParenCustomer, int>((Func<SiteParenCustomer, int>) (site => site.Id)));
            
            if (!siteIds.Any())
            {
                return new List<int>();
            }

            // Operator-editing access or the AllSites flag grants every candidate site without
            // consulting permissions.
            if (user.EditOperatorsAccess || user.Customer.AllSites)
                return siteIds.ToList<int>();
            else
            {
                // Keeps the permissions for the user's customer; when Details is null, the lifted
                // comparison matches permissions whose CustomerIdentifier is also null.
                List<UserPermission> list = user.UserPermissions.Where<UserPermission>((Func<UserPermission, bool>) (p => p.CustomerIdentifier == user.Customer.Details?.Id)).ToList<UserPermission>();
                if (!CollectionChecks.HasItems<UserPermission>(list))
                    return new List<int>();
                // A permission with no SiteIdentifier stands for the whole customer and yields
                // every candidate site; otherwise the distinct site ids named by the permissions
                // are returned, so sites 5, 5 and 9 give [5, 9].
                return !list.Any<UserPermission>((Func<UserPermission, bool>) (p => p.SiteIdentifier == null)) ? list.Where<UserPermission>((Func<UserPermission, bool>) (p => p.SiteIdentifier.HasValue)).Select<UserPermission, int>((Func<UserPermission, int>) (p => p.SiteIdentifier.Value)).Distinct<int>().ToList<int>() : siteIds.ToList<int>();
            }
        }

        void IUserCustomerManager.SaveUserCustomer(User user)
        {
            if (user.Customer == null)
                return;
            
            using (IDbConnection connection = _connectionFactory.CreateConnection())
            {
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.AddParameter("@UserIdentifier", DbType.Int32).Value = user.Id;
                    // Details must be set here, as its Id is read without a null check.
                    command.AddParameter("@CustomerIdentifier", DbType.Int32).Value = user.Customer.Details.Id;
                    command.AddParameter("@AllSites", DbType.Boolean).Value = user.Customer.AllSites;
                    
                    try
                    {
                        int? id = user.Customer.Id;
                        
                        // A positive existing Id means the link row already exists and is updated
                        // in place; a null, zero or negative Id takes the insert path.
                        if (id.GetValueOrDefault() > 0 && id.HasValue)
                        {
                            command.CommandText = "update UserCustomer set CustomerIdentifier = @CustomerIdentifier, AllSites = @AllSites where Id = @Id";
                            // @Id is added only on this path; @UserIdentifier stays attached, but
                            // the update text does not use it.
                            command.AddParameter("@Id", DbType.Int32).Value = user.Customer.Id;
                            command.ExecuteNonQuery();
                        }
                        else
                        {
                            command.CommandText = "insert into UserCustomer(UserIdentifier, CustomerIdentifier, AllSites) values (@UserIdentifier, @CustomerIdentifier, @AllSites); select UserCustomer.Id from UserCustomer where UserCustomer.Id = SCOPE_IDENTITY()";
                            // The insert text also carries a select whose result is not read here;
                            // the new key is fetched by the next statement on the same command.
                            command.ExecuteNonQuery();
                            command.CommandText = "select @@IDENTITY";
                            object obj = command.ExecuteScalar();
                            // Storing the new key on user.Customer makes a following save take the
                            // update path instead of inserting again.
                            user.Customer.Id = new int?(Convert.ToInt32(obj));
                        }
                    }
                    catch (SqlException ex)
                    {
                        throw;
                    }
                }
            }
        }
    }
