/*
 * Finds the customer assigned to each of a set of sites and returns one pair per input site id,
 * holding a customer record or null. The distinct ids are bound as Int32 parameters and handed in
 * batches of at most 1000 to LoadSiteLookup. That method shares the maps and the command with this
 * one by reference, and the final loop reads only maps.SiteCustomerIds and maps.CustomerNames.
 * Because this is an iterator, no query runs until the result is first enumerated.
 */
using ConfigurationConfig.Customers;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using ZalvaRel;
using ZalvaRel.Extensions;

namespace ConfigurationConfig.Customers
{

    /// <summary>
    /// Customer assigned to a site.
    /// </summary>
    public partial class SiteData
    {
        /// <summary>
        /// Customer id, which is set only when a customer was found for the site.
        /// </summary>
        public int? Id;
        public String Name;

        /// <summary>
        /// Returns the customer assigned to each of the given sites, or null where a site has none.
        /// </summary>
        public static IEnumerable<KeyValuePair<int, SiteData>> LoadForSites(IEnumerable<int> siteIds, DbProviderFactory factory)
        {
            LookupMaps maps = new LookupMaps();
            maps.SiteCustomerIds = new Dictionary<int, int>();
            maps.CustomerNames = new Dictionary<int, string>();

            // With no ids, no connection is created. siteIds is enumerated again below, so a
            // lazily built sequence is evaluated more than once.
            if (siteIds.Any())
            {
                using (IDbConnection cnn = factory.CreateConnection())
                {
                    LookupCommand lookup = new LookupCommand();
                    using (lookup.Command = cnn.CreateCommand())
                    {
                        List<string> names = new List<string>();

                        foreach (int siteId in siteIds.Distinct())
                        {
                            // Names come from the current parameter count, so each batch restarts
                            // at @site0.
                            string name = string.Format("@site{0}", lookup.Command.Parameters.Count);
                            names.Add(name);
                            lookup.Command.AddParameter(name, DbType.Int32).Value = siteId;

                            // Load in batches to keep the parameter count bounded.
                            if (lookup.Command.Parameters.Count >= 1000)
                            {
                                LoadSiteLookup(names, ref maps, ref lookup);
                                lookup.Command.Parameters.Clear();
                                names.Clear();
                            }
                        }

                        // Sends the last partial batch, so 2500 distinct ids run as batches of
                        // 1000, 1000 and 500.
                        if (names.Count > 0)
                        {
                            LoadSiteLookup(names, ref maps, ref lookup);
                        }
                    }
                }
            }

            // Iterates the original ids rather than the distinct ones, so input order and
            // duplicates are kept in the output.
            foreach (int siteId in siteIds)
            {
                int? customerId = null;
                int foundId;
                if (maps.SiteCustomerIds.TryGetValue(siteId, out foundId))
                {
                    customerId = foundId;
                }

                string customerName = null;
                string foundName;
                if (customerId.HasValue && maps.CustomerNames.TryGetValue(customerId.Value, out foundName))
                {
                    customerName = foundName;
                }

                SiteData site = null;
                if (customerId.HasValue)
                {
                    // A missing name becomes an empty string, while a missing customer id leaves
                    // the pair's value null.
                    site = new SiteData
                    {
                        Id = customerId,
                        Name = customerName ?? string.Empty
                    };
                }

                yield return new KeyValuePair<int, SiteData>(siteId, site);
            }
        }
    }
}
