/*
 * Represents a tag with an optional database id and its text, and provides the static reads and
 * writes on dbo.Tags. LoadTag reads one tag inside a caller's transaction, while GetAllTags,
 * StoreTag and RemoveTag each open their own connection from the factory. StoreTag looks up a tag
 * by its text before inserting, so storing the same text twice gives the same id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvaRel.Extensions;
using UdPluginApi.Framework;

namespace ConfigurationConfig.Customers
{
    public class TagData
    {
        private int? id;
        private string tag;

        public TagData(int id, string tag)
        {
            this.id = id;
            this.tag = tag;
        }

        /// <summary>
        /// Leaves Id null, which is the state of a tag not yet stored; StoreTag uses only the text.
        /// </summary>
        public TagData(string tag)
        {
            this.tag = tag;
        }

        public int? Id
        {
            get { return id; }
            set { id = value; }
        }

        public string Tag
        {
            get { return tag; }
            set { tag = value; }
        }

        #region Static methods

        /// <summary>
        /// Returns null when no dbo.Tags row has that id; otherwise returns a tag carrying the
        /// requested id and its text.
        /// </summary>
        internal static TagData LoadTag(IDbTransaction trans, int id)
        {
            using (var c = trans.Connection.CreateCommand())
            {
                c.Transaction = trans;
                c.CommandText = "SELECT tag FROM dbo.Tags WHERE id=@id";
                c.AddParameter("@id", DbType.Int32).Value = id;
                using (var r = c.ExecuteReader())
                {
                    if (!r.Read())
                    {
                        return null;
                    }

                    return new TagData(id, r.GetString(0));
                }
            }
        }

        public static IList<TagData> GetAllTags(IUdDbConnectionFactory appDbFactory)
        {
            IList<TagData> result = new List<TagData>();
            using (var conn = appDbFactory.CreateConnection())
            using (var c = conn.CreateCommand())
            {
                // The first two columns of dbo.Tags are read by position as id and tag, so they
                // must come in that order; archived tags are left out.
                c.CommandText = "SELECT * FROM dbo.Tags WHERE archived = 0 ORDER BY tag";
                using (var r = c.ExecuteReader())
                {
                    while (r.Read())
                    {
                        result.Add(new TagData(r.GetInt32(0), r.GetString(1)));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Finds or creates the tag by its exact text and returns its id. Returns 0 when the insert
        /// changes no row or when any exception is thrown, which the catch swallows. The tag
        /// object's Id is not set here.
        /// </summary>
        public static int StoreTag(IUdDbConnectionFactory appDbFactory, TagData tag)
        {
            using var conn = appDbFactory.CreateConnection();
            using var c = conn.CreateCommand();
            int result;
            try
            {
                // look up the tag, if the tag already exists, return the id
                c.CommandText = "SELECT id FROM dbo.Tags WHERE tag=@tag";
                c.AddParameter("@tag", DbType.String).Value = tag.Tag;
                using (var r = c.ExecuteReader())
                {
                    int indexId = r.GetOrdinal("id");
                    if (r.Read())
                    {
                        result = r.GetInt32(indexId);
                        return result;
                    }
                }

                // insert tag, return id
                c.CommandText = "INSERT INTO dbo.Tags(tag) VALUES(@tag)";
                // The @tag parameter added for the lookup stays on the command and is reused by
                // the INSERT.
                if (c.ExecuteNonQuery() == 1)
                {
                    c.CommandText = "SELECT SCOPE_IDENTITY()";
                    result = Convert.ToInt32(c.ExecuteScalar());
                    return result;
                }
            }
            catch (Exception ex)
            {
            }

            result = 0;
            return result;
        }

        /// <summary>
        /// Deletes only the dbo.Tags row with that id; an unknown id changes nothing.
        /// </summary>
        public static void RemoveTag(IUdDbConnectionFactory appDbFactory, int id)
        {
            using (var conn = appDbFactory.CreateConnection())
            using (var c = conn.CreateCommand())
            {
                c.CommandText = "DELETE FROM dbo.Tags WHERE id=@id";
                c.AddParameter("@id", DbType.Int32).Value = id;
                c.ExecuteNonQuery();
            }
        }

        #endregion
    }
}
