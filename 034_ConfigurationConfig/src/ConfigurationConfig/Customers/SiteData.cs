/*
 * Holds one site's address and contact fields with its tag and contact-person lists, and provides
 * the database access for sites. The public static methods each open their own connection from the
 * passed factory, to read sites, panel-to-site links and the owning customer, and to move or
 * remove sites. LoadSite fills an instance inside a caller's transaction and pulls in tags and
 * contact persons through LoadTags and LoadContactPersons. Store writes an instance back,
 * inserting it when it has no matching row and then replacing its tag and contact-person links.
 * Queries over id lists send them in batches of up to 1000 parameters on one reused command.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ConfigurationConfig.Api;
using ZalvaRel.Extensions;
using UdPluginApi.Framework;

namespace ConfigurationConfig.Customers
{
    /// <summary>
    /// Store writes empty strings as NULL and LoadSite reads NULL columns back as empty strings, so
    /// empty and missing values round-trip alike.
    /// </summary>
    public class SiteData
    {
        /// <summary>
        /// Null until the site has a database row; Store inserts when it is null and then sets it
        /// from the new identity.
        /// </summary>
        private int? siteId;
        private string siteName;
        private string siteAddress;
        private string siteZipCode;
        private string siteCity;
        private string siteCountry;
        private string sitePhone;
        private string siteFax;
        private string siteEmail;
        private string siteNotes;
        
        /// <summary>
        /// Both lists start empty, so Store can iterate them on a new instance; LoadSite replaces
        /// them with freshly built lists rather than adding to these.
        /// </summary>
        private IList<TagData> siteTags = new List<TagData>();
        private IList<ContactPersonData> siteContactPersons = new List<ContactPersonData>();

        public int? Id
        {
            get { return siteId; }
            set { siteId = value; }
        }

        public string Name
        {
            get { return siteName; }
            set { siteName = value; }
        }

        public string Address
        {
            get { return siteAddress; }
            set { siteAddress = value; }
        }

        public string ZipCode
        {
            get { return siteZipCode; }
            set { siteZipCode = value; }
        }

        public string City
        {
            get { return siteCity; }
            set { siteCity = value; }
        }

        public string Country
        {
            get { return siteCountry; }
            set { siteCountry = value; }
        }

        public string Phone
        {
            get { return sitePhone; }
            set { sitePhone = value; }
        }

        public string Fax
        {
            get { return siteFax; }
            set { siteFax = value; }
        }

        public string Email
        {
            get { return siteEmail; }
            set { siteEmail = value; }
        }

        public string Notes
        {
            get { return siteNotes; }
            set { siteNotes = value; }
        }

        public IList<TagData> Tags
        {
            get { return siteTags; }
            set { siteTags = value; }
        }

        public IList<ContactPersonData> ContactPersons
        {
            get { return siteContactPersons; }
            set { siteContactPersons = value; }
        }

        /// <summary>
        /// Returns the name as stored, which can be null, for example on an instance built by
        /// ReadPanelSiteList for a site whose name is NULL.
        /// </summary>
        public override string ToString()
        {
            return siteName;
        }

        #region Static queries

        private static bool HasAnySiteIds(IDbCommand c, IEnumerable<int> sites)
        {
            var conditions = new List<string>();
            // Clears any parameters an earlier call left on the shared command, since parameter
            // names restart at @p0.
            c.Parameters.Clear();
            foreach (int s in sites)
            {
                var parameterName = $"@p{conditions.Count}";
                c.AddParameter(parameterName, DbType.Int32).Value = s;
                conditions.Add(parameterName);

                // Example: with 2500 ids the query runs here for ids 1-1000 and 1001-2000, and
                // after the loop for the remaining 500.
                if (conditions.Count >= 1000)
                {
                    c.CommandText = string.Format("SELECT 1 FROM dbo.CrossTableSitesPanels WHERE siteId NOT IN ({0})", string.Join(",", conditions));
                    using (var r = c.ExecuteReader())
                    {
                        if (r.Read())
                        {
                            return true;
                        }
                    }
                    // Both are reset together so the next batch's names start again at @p0 and
                    // stay in step with the parameters on the command.
                    c.Parameters.Clear();
                    conditions.Clear();
                }
            }

            if (conditions.Any())
            {
                c.CommandText = string.Format("SELECT 1 FROM dbo.CrossTableSitesPanels WHERE siteId NOT IN ({0})", string.Join(",", conditions));
                using (var r = c.ExecuteReader())
                {
                    return r.Read();
                }
            }

            return false;
        }

        /// <summary>
        /// Uses the same batching as HasAnySiteIds, but returns true when dbo.Panels holds a row
        /// whose siteId is in some batch, that is, when at least one given site has a panel.
        /// </summary>
        private static bool HasAnyLinkedSiteIds(IDbCommand c, IEnumerable<int> sites)
        {
            c.Parameters.Clear();
            var conditions = new List<string>();
            foreach (int s in sites)
            {
                var parameterName = $"@p{conditions.Count}";
                c.AddParameter(parameterName, DbType.Int32).Value = s;
                conditions.Add(parameterName);

                if (conditions.Count >= 1000)
                {
                    c.CommandText = string.Format("SELECT 1 FROM dbo.Panels WHERE siteId IN ({0})", string.Join(",", conditions));
                    using (var r = c.ExecuteReader())
                    {
                        if (r.Read())
                        {
                            return true;
                        }
                    }
                    c.Parameters.Clear();
                    conditions.Clear();
                }
            }

            if (conditions.Any())
            {
                c.CommandText = string.Format("SELECT 1 FROM dbo.Panels WHERE siteId IN ({0})", string.Join(",", conditions));
                using (var r = c.ExecuteReader())
                {
                    return r.Read();
                }
            }

            return false;
        }

        private static int UpdateSiteCustomers(IDbCommand c, int customerId, IEnumerable<int> sites)
        {
            c.Parameters.Clear();
            var result = 0;
            c.AddParameter("@p", DbType.Int32).Value = customerId;
            var conditions = new List<string>();
            foreach (var s in sites)
            {
                string paramName = $"@p{c.Parameters.Count}";
                conditions.Add(paramName);
                c.AddParameter(paramName, DbType.Int32).Value = s;
                if (c.Parameters.Count >= 1000)
                {
                    c.CommandText = $"UPDATE dbo.CrossTableCustomersSites SET customerId=@p WHERE siteId IN ({string.Join(",", conditions)})";
                    int rowsAffected = c.ExecuteNonQuery();
                    result += rowsAffected;
                    c.Parameters.Clear();
                    conditions.Clear();
                    // @p must be added again after clearing, because every batch's UPDATE refers
                    // to it; this also makes the next site's name @p1 again.
                    c.AddParameter("@p", DbType.Int32).Value = customerId;
                }
            }

            if (conditions.Any())
            {
                c.CommandText = $"UPDATE dbo.CrossTableCustomersSites SET customerId=@p WHERE siteId IN ({string.Join(",", conditions)})";
                int rowsAffected = c.ExecuteNonQuery();
                result += rowsAffected;
            }

            return result;
        }

        /// <summary>
        /// Moves sites to targetCustomer in one transaction and returns the number of link rows
        /// changed. The update is skipped and 0 returned when both guard queries return true; the
        /// &amp;&amp; means HasAnyLinkedSiteIds only runs when HasAnySiteIds is true. Any exception
        /// also yields 0, and because Commit is then not reached, the transaction is disposed
        /// uncommitted.
        /// </summary>
        public static int MoveSitesToCustomer(IUdDbConnectionFactory appDbFactory, int targetCustomer, IEnumerable<int> siteIds)
        {
            // The set drops duplicate ids, and all three helpers enumerate this same set.
            var siteIdSet = new HashSet<int>(siteIds);
            try
            {
                using (var conn = appDbFactory.CreateConnection())
                using (var trans = conn.BeginTransaction())
                using (var c = conn.CreateCommand())
                {
                    // The command must carry the transaction; the helpers only change its text and
                    // parameters.
                    c.Transaction = trans;
                    if (HasAnySiteIds(c, siteIdSet) && HasAnyLinkedSiteIds(c, siteIdSet))
                    {
                        return 0;
                    }
                    var result = UpdateSiteCustomers(c, targetCustomer, siteIdSet);
                    trans.Commit();
                    return result;
                }
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns every site as a name/id pair, plus one blank entry with id 0 added by the UNION,
        /// ordered by name. NULL names become empty strings, and UNION collapses identical id/name
        /// rows.
        /// </summary>
        public static List<NameIdPair> GetAllSites(IUdDbConnectionFactory appDbFactory)
        {
            var result = new List<NameIdPair>();
            using (var conn = appDbFactory.CreateConnection())
            using (var c = conn.CreateCommand())
            {
                c.CommandText = "SELECT id,name FROM (SELECT 0 as id,'' as name UNION SELECT id,name FROM dbo.Sites) q ORDER BY name";
                using (var r = c.ExecuteReader())
                {
                    while (r.Read())
                    {
                        var item = new NameIdPair(r.IsDBNull(1) ? string.Empty : r.GetString(1), r.GetInt32(0));
                        result.Add(item);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Maps each given panel id to its site: a SiteData with only Id and Name set, or null when
        /// the panel has no site. Panel ids not found in dbo.Panels are absent from the result. As
        /// an iterator, nothing runs, not even opening the connection, until the result is first
        /// enumerated. The connection stays open until enumeration finishes or the enumerator is
        /// disposed.
        /// </summary>
        public static IEnumerable<KeyValuePair<int, SiteData>> ReadPanelSiteList(IUdDbConnectionFactory appDbFactory, IEnumerable<int> panelIds)
        {
            // SiteCustomerIds maps panel id to site id and CustomerNames maps site id to the
            // site's name; LoadSiteLookup fills both across all batches.
            var maps = new LookupMaps
            {
                SiteCustomerIds = new Dictionary<int, int?>(),
                CustomerNames = new Dictionary<int, string>()
            };
            using var conn = appDbFactory.CreateConnection();
            using var c = conn.CreateCommand();
            var lookup = new LookupCommand { Command = c };

            var conditions = new List<string>();
            c.Parameters.Clear();
            foreach (var panelId in panelIds)
            {
                var parameterName = $"@parameter{c.Parameters.Count}";
                conditions.Add(parameterName);
                c.AddParameter(parameterName, DbType.Int32).Value = panelId;
                // Parameters are added to the command here and LoadSiteLookup only sets the text,
                // so each batch of 1000 panel ids runs before the list and the parameters are
                // cleared.
                if (c.Parameters.Count >= 1000)
                {
                    LoadSiteLookup(conditions, ref maps, ref lookup);
                    c.Parameters.Clear();
                    conditions.Clear();
                }
            }

            if (conditions.Any())
            {
                LoadSiteLookup(conditions, ref maps, ref lookup);
            }

            // Entries come out in the dictionary's enumeration order, not in the order of
            // panelIds.
            foreach (var p in maps.SiteCustomerIds)
            {
                // A panel without a site has a null site.
                if (!p.Value.HasValue)
                {
                    yield return new KeyValuePair<int, SiteData>(p.Key, null);
                    continue;
                }
                string name = null;
                // Each non-null site id was recorded together with its name in LoadSiteLookup. The
                // stored name is null when the LEFT JOIN found no dbo.Sites row or the name is
                // NULL.
                if (maps.CustomerNames.ContainsKey(p.Value.Value))
                {
                    name = maps.CustomerNames[p.Value.Value];
                }

                var data = new SiteData { Id = p.Value, Name = name };
                yield return new KeyValuePair<int, SiteData>(p.Key, data);
            }
        }

        /// <summary>
        /// Runs one batch query with the parameters already on lookup.Command. It records each
        /// returned panel's site id, and the site name the first time that site id appears. Columns
        /// are found by name, so the order of the SELECT list can change.
        /// </summary>
        private static void LoadSiteLookup(IEnumerable<string> conditions, ref LookupMaps maps, ref LookupCommand lookup)
        {
            lookup.Command.CommandText = $"SELECT P.id, P.siteId, S.name FROM dbo.Panels P LEFT JOIN dbo.Sites S ON P.siteId=S.id WHERE P.id IN ({string.Join(",", conditions)})";
            using var r = lookup.Command.ExecuteReader();
            int indexId = r.GetOrdinal("id");
            int indexSiteId = r.GetOrdinal("siteId");
            int indexName = r.GetOrdinal("name");
            while (r.Read())
            {
                var panelId = r.GetInt32(indexId);
                int? siteId = !r.IsDBNull(indexSiteId) ? r.GetInt32(indexSiteId) : null;
                // Each panel id must arrive only once across all batches, since Add throws on a
                // repeated key.
                maps.SiteCustomerIds.Add(panelId, siteId);
                if (siteId.HasValue && !maps.CustomerNames.ContainsKey(siteId.Value))
                {
                    var name = !r.IsDBNull(indexName) ? r.GetString(indexName) : null;
                    maps.CustomerNames.Add(siteId.Value, name);
                }
            }
        }

        /// <summary>
        /// Sets the panel's site to NULL on its own connection; an unknown panel id updates no row
        /// and raises no error.
        /// </summary>
        public static void ClearPanelSiteAssigment(IUdDbConnectionFactory appDbFactory, int panelId)
        {
            using var conn = appDbFactory.CreateConnection();
            using var c = conn.CreateCommand();
            c.CommandText = "UPDATE dbo.Panels SET siteId=null WHERE id=@panelId";
            c.AddParameter("@panelId", DbType.Int32).Value = panelId;
            c.ExecuteNonQuery();
        }

        /// <summary>
        /// Points the panel at siteId without checking here that the site exists; an unknown panel
        /// id changes no row.
        /// </summary>
        public static void AddPanelSiteAssigment(IUdDbConnectionFactory appDbFactory, int panelId, int siteId)
        {
            using var conn = appDbFactory.CreateConnection();
            using var c = conn.CreateCommand();
            c.CommandText = "UPDATE dbo.Panels SET siteId=@siteId WHERE id=@panelId";
            c.AddParameter("@siteId", DbType.Int32).Value = siteId;
            c.AddParameter("@panelId", DbType.Int32).Value = panelId;
            c.ExecuteNonQuery();
        }

        /// <summary>
        /// Returns a new SiteData filled by LoadSite. LoadSite's result is not used, so an unknown
        /// id gives an instance with null Id and empty lists rather than null.
        /// </summary>
        public static SiteData GetSite(IUdDbConnectionFactory appDbFactory, int id, bool noTags)
        {
            using (var conn = appDbFactory.CreateConnection())
            using (var trans = conn.BeginTransaction())
            {
                var result = new SiteData();
                LoadSite(trans, id, noTags, result);
                trans.Commit();
                return result;
            }
        }

        /// <summary>
        /// Fills site from dbo.Sites within the caller's transaction, and returns false, leaving
        /// site unchanged, when no row has that id. NULL columns become empty strings. With noTags
        /// set, site.Tags is left as it was; contact persons are loaded in both cases.
        /// </summary>
        internal static bool LoadSite(IDbTransaction trans, int id, bool noTags, SiteData site)
        {
            using (var c = trans.Connection.CreateCommand())
            {
                c.Transaction = trans;
                c.CommandText = "SELECT name,address,zipCode,city,country,phone,fax,email,notes FROM dbo.Sites WHERE id=@id";
                c.AddParameter("@id", DbType.Int32).Value = id;
                using (var r = c.ExecuteReader())
                {
                    if (!r.Read())
                    {
                        return false;
                    }

                    site.Id = id;
                    site.Name = r.IsDBNull(0) ? string.Empty : r.GetString(0);
                    site.Address = r.IsDBNull(1) ? string.Empty : r.GetString(1);
                    site.ZipCode = r.IsDBNull(2) ? string.Empty : r.GetString(2);
                    site.City = r.IsDBNull(3) ? string.Empty : r.GetString(3);
                    site.Country = r.IsDBNull(4) ? string.Empty : r.GetString(4);
                    site.Phone = r.IsDBNull(5) ? string.Empty : r.GetString(5);
                    site.Fax = r.IsDBNull(6) ? string.Empty : r.GetString(6);
                    site.Email = r.IsDBNull(7) ? string.Empty : r.GetString(7);
                    site.Notes = r.IsDBNull(8) ? string.Empty : r.GetString(8);
                }
            }

            // Tags and contact persons are loaded after the reader above is disposed, so no reader
            // is still open on the connection while these run further commands.
            if (!noTags)
            {
                var tags = new List<TagData>();
                LoadTags(trans, id, tags);
                site.Tags = tags;
            }

            var contactPersons = new List<ContactPersonData>();
            LoadContactPersons(trans, id, contactPersons);
            site.ContactPersons = contactPersons;

            return true;
        }

        /// <summary>
        /// Returns the distinct site ids referenced by panels; a panel without a site (NULL siteId) names none.
        /// </summary>
        public static ISet<int> GetSitesWithPanels(IUdDbConnectionFactory appDbFactory)
        {
            var result = new HashSet<int>();
            using (var conn = appDbFactory.CreateConnection())
            using (var c = conn.CreateCommand())
            {
                c.CommandText = "SELECT distinct siteId FROM dbo.Panels";
                using (var r = c.ExecuteReader())
                {
                    int indexSiteId = r.GetOrdinal("siteId");
                    while (r.Read())
                    {
                        if (r.IsDBNull(indexSiteId))
                            continue;
                        var siteId = r.GetInt32(indexSiteId);
                        result.Add(siteId);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Appends each tag linked to the site, sorted by tag text, to the passed collection
        /// without clearing it first.
        /// </summary>
        private static void LoadTags(IDbTransaction trans, int id, ICollection<TagData> tags)
        {
            using (var c = trans.Connection.CreateCommand())
            {
                c.Transaction = trans;
                c.CommandText = "SELECT t.id, t.tag FROM dbo.Tags t INNER JOIN dbo.CrossTableSitesTags st ON st.tag = t.id WHERE st.siteId=@id ORDER BY t.tag";
                c.AddParameter("@id", DbType.Int32).Value = id;
                using (var r = c.ExecuteReader())
                {
                    while (r.Read())
                    {
                        var item = new TagData(r.GetInt32(0), r.GetString(1));
                        tags.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Collects the linked contact-person ids first and closes that reader, then loads each
        /// person through ContactPersonData.LoadContactDetails in the same transaction. Ids for
        /// which that returns false are left out, and the result is ordered by contactPersonId.
        /// </summary>
        private static void LoadContactPersons(IDbTransaction trans, int id, ICollection<ContactPersonData> contactPersons)
        {
            var c = trans.Connection;
            var contactPersonIds = new List<int>();
            using (var cmd = c.CreateCommand())
            {
                cmd.Transaction = trans;
                cmd.CommandText = "SELECT contactPersonId FROM dbo.CrossTableSitesContactPersons WHERE siteId=@id ORDER BY contactPersonId";
                cmd.AddParameter("@id", DbType.Int32).Value = id;
                using (var r = cmd.ExecuteReader())
                {
                    while (r.Read())
                    {
                        contactPersonIds.Add(r.GetInt32(0));
                    }
                }
            }

            foreach (var contactPersonId in contactPersonIds)
            {
                var contactPerson = new ContactPersonData();
                if (ContactPersonData.LoadContactDetails(trans, contactPersonId, contactPerson))
                {
                    contactPersons.Add(contactPerson);
                }
            }
        }

        /// <summary>
        /// Returns the name of the site's customer from the link table, or an empty string when no
        /// link exists; with several links, the last row read wins.
        /// </summary>
        public static string GetSiteCustomer(IUdDbConnectionFactory appDbFactory, int siteId)
        {
            string result = string.Empty;
            using (var conn = appDbFactory.CreateConnection())
            using (var c = conn.CreateCommand())
            {
                c.CommandText =
                    "SELECT CU.name FROM dbo.CrossTableCustomersSites CT INNER JOIN dbo.Customers CU ON CT.customerId=CU.id WHERE CT.siteId=@id";
                c.AddParameter("@id", DbType.Int32).Value = siteId;
                using (var r = c.ExecuteReader())
                {
                    while (r.Read())
                    {
                        result = r.GetString(0);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Deletes the site only when no panel references it; otherwise it rolls back and returns
        /// false. The LEFT JOIN with its WHERE on sites.id counts the panels whose siteId equals
        /// the id. Returns true even when no dbo.Sites row had that id.
        /// </summary>
        public static bool RemoveSite(IUdDbConnectionFactory appDbFactory, int siteId)
        {
            using (var conn = appDbFactory.CreateConnection())
            using (var t = conn.BeginTransaction())
            using (var c = conn.CreateCommand())
            {
                c.Transaction = t;
                c.CommandText = "SELECT COUNT(panels.id) FROM dbo.Panels panels LEFT JOIN dbo.Sites sites ON panels.siteId=sites.id WHERE sites.id=@id";
                c.AddParameter("@id", DbType.Int32).Value = siteId;
                if (Convert.ToInt32(c.ExecuteScalar()) != 0)
                {
                    t.Rollback();
                    return false;
                }

                c.CommandText = "DELETE FROM dbo.Sites WHERE id=@id";
                c.ExecuteNonQuery();
                t.Commit();
                return true;
            }
        }

        #endregion

        /// <summary>
        /// Saves this site in one transaction and returns its id, or 0 if Id is still null at the
        /// end. An existing Id is updated first. When that touches no row, or Id is null, a new row
        /// is inserted and Id is replaced by SCOPE_IDENTITY(). customerId is used only to link a
        /// newly inserted site, so an update leaves the customer link as it is.
        /// </summary>
        public int Store(IUdDbConnectionFactory appDbFactory, int? customerId)
        {
            using var conn = appDbFactory.CreateConnection();
            using var trans = conn.BeginTransaction();
            using var c = conn.CreateCommand();
            bool updateCrossTableNeeded = false;
            int commandResult = 0;
            c.Transaction = trans;
            // Empty strings are stored as NULL; LoadSite turns NULL back into an empty string.
            c.AddParameter("@name", DbType.String).Value = !string.IsNullOrEmpty(Name) ? Name : DBNull.Value;
            c.AddParameter("@address", DbType.String).Value = !string.IsNullOrEmpty(Address) ? Address : DBNull.Value;
            c.AddParameter("@zipCode", DbType.String).Value = !string.IsNullOrEmpty(ZipCode) ? ZipCode : DBNull.Value;
            c.AddParameter("@city", DbType.String).Value = !string.IsNullOrEmpty(City) ? City : DBNull.Value;
            c.AddParameter("@country", DbType.String).Value = !string.IsNullOrEmpty(Country) ? Country : DBNull.Value;
            c.AddParameter("@phone", DbType.String).Value = !string.IsNullOrEmpty(Phone) ? Phone : DBNull.Value;
            c.AddParameter("@fax", DbType.String).Value = !string.IsNullOrEmpty(Fax) ? Fax : DBNull.Value;
            c.AddParameter("@email", DbType.String).Value = !string.IsNullOrEmpty(Email) ? Email : DBNull.Value;
            c.AddParameter("@notes", DbType.String).Value = !string.IsNullOrEmpty(Notes) ? Notes : DBNull.Value;

            if (Id != null)
            {
                c.AddParameter("@id", DbType.Int32).Value = Id != null ? Id : DBNull.Value;
                c.CommandText = "UPDATE dbo.Sites SET name=@name,address=@address,zipCode=@zipCode,city=@city,country=@country,phone=@phone,fax=@fax,email=@email,notes=@notes WHERE id=@id";
                commandResult = c.ExecuteNonQuery();
            }

            // Example: Id 42 with no dbo.Sites row gives commandResult 0, so a new row is inserted
            // and Id becomes the new identity, not 42.
            if (commandResult == 0 || Id == null)
            {
                c.CommandText = "INSERT INTO dbo.Sites(name,address,zipCode,city,country,phone,fax,email,notes) VALUES(@name,@address,@zipCode,@city,@country,@phone,@fax,@email,@notes)";
                commandResult = c.ExecuteNonQuery();
                if (commandResult == 1)
                {
                    // SCOPE_IDENTITY() returns the identity created by the INSERT just run on this
                    // connection and in this scope.
                    c.CommandText = "SELECT SCOPE_IDENTITY()";
                    Id = Convert.ToInt32(c.ExecuteScalar());
                    updateCrossTableNeeded = true;
                }
            }

            if (updateCrossTableNeeded)
            {
                // Any exception from the link insert is caught and dropped, and the method carries
                // on to the tag and contact-person steps.
                try
                {
                    c.Parameters.Clear();
                    c.CommandText = "INSERT INTO dbo.CrossTableCustomersSites(customerId,siteId) VALUES(@customerId,@siteId)";
                    c.AddParameter("@customerId", DbType.Int32).Value = customerId != null ? customerId : DBNull.Value;
                    c.AddParameter("@siteId", DbType.Int32).Value = Id!;
                    c.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                }
            }

            // Tag links are replaced wholesale: all existing rows for the site are deleted, then
            // one row is inserted for each entry in Tags.
            c.Parameters.Clear();
            c.CommandText = "DELETE FROM dbo.CrossTableSitesTags WHERE siteId=@id";
            c.AddParameter("@id", DbType.Int32).Value = Id!;
            c.ExecuteNonQuery();

            c.Parameters.Clear();
            c.CommandText = "INSERT INTO dbo.CrossTableSitesTags(siteId,tag) VALUES(@id,@tag)";
            c.AddParameter("@id", DbType.Int32).Value = Id!;
            // One parameter object is reused and only its value changes, so each insert runs with
            // the current tag's Id.
            var tagParameter = c.AddParameter("@tag", DbType.Int32);
            foreach (var myTag in Tags)
            {
                tagParameter.Value = myTag.Id!;
                c.ExecuteNonQuery();
            }

            // Contact-person links are replaced the same way as tags.
            c.Parameters.Clear();
            c.CommandText = "DELETE FROM dbo.CrossTableSitesContactPersons WHERE siteId=@id";
            c.AddParameter("@id", DbType.Int32).Value = Id!;
            c.ExecuteNonQuery();

            c.Parameters.Clear();
            c.CommandText = "INSERT INTO dbo.CrossTableSitesContactPersons(siteId,contactPersonId) VALUES(@id,@contactPersonId)";
            c.AddParameter("@id", DbType.Int32).Value = Id!;
            var contactPersonParameter = c.AddParameter("@contactPersonId", DbType.Int32);
            foreach (var contactPerson in ContactPersons)
            {
                contactPersonParameter.Value = contactPerson.Id!;
                c.ExecuteNonQuery();
            }

            // Committing only here means an exception in any earlier step leaves the transaction
            // to be disposed uncommitted.
            trans.Commit();

            return Id!.GetValueOrDefault();
        }

        /// <summary>
        /// Groups the two dictionaries that LoadSiteLookup fills; the struct is copied by value,
        /// but both copies refer to the same dictionaries.
        /// </summary>
        private struct LookupMaps
        {
            public Dictionary<int, int?> SiteCustomerIds;
            public Dictionary<int, string> CustomerNames;
        }

        /// <summary>
        /// Carries the command shared across batches; ReadPanelSiteList sets its parameters before
        /// each LoadSiteLookup call.
        /// </summary>
        private struct LookupCommand
        {
            public IDbCommand Command;
        }
    }
}
