/*
 * Reads rows of the `groups` table into Group objects, either filtered by name or by owner and
 * group id. Both methods are lazy iterators, so no connection is created and no query runs until
 * enumeration starts. The connection, command and reader stay open until enumeration ends or the
 * enumerator is disposed.
 */
using ConfigurationConfig.Api;
using ConfigurationConfig.Models;
using System;
using System.Collections.Generic;
using System.Data;
using ZalvaRel.Extensions;

/// <summary>
/// Manage <see cref="Group"/> instances.
/// </summary>
internal sealed partial class GroupService : IGroupService
{
    /// <inheritdoc cref="IGroupService.Search(string)"/>
    public IEnumerable<Group> Search(string text)
    {
        using (IDbConnection cnn = _store.CreateConnection())
        {
            using (IDbCommand cmd = cnn.CreateCommand())
            {
                cmd.CommandText = "SELECT * FROM `groups`";

                // Use a conditional clause if there is a filter.
                if (!string.IsNullOrEmpty(text))
                {
                    cmd.CommandText += " WHERE `name` LIKE @name";
                    // The text is wrapped in wildcards so it can appear anywhere in the name:
                    // "adm" becomes "%adm%" and matches "Sysadmins".
                    cmd.AddParameter("name", DbType.String).Value = '%' + text + '%';
                }

                using (IDataReader rdr = cmd.ExecuteReader())
                {
                    while (rdr.Read())
                    {
                        Group group = new Group
                        {
                            GroupId = (int)rdr["idCategory"],
                            Name = (string)rdr["name"]
                        };

                        // A null notice leaves Notes at its default instead of failing the string
                        // cast.
                        if (rdr["notice"] != DBNull.Value)
                        {
                            group.Notes = (string)rdr["notice"];
                        }

                        // Each group is handed out as soon as its row is read, while the reader is
                        // still open.
                        yield return group;
                    }
                }
            }
        }
    }
    
    /// <inheritdoc cref="IGroupService.GetDivisions(int, int)"/>
    public IEnumerable<Group> GetDivisions(int divisionOf, int groupId)
    {
        using (IDbConnection cnn = _store.CreateConnection())
        {
            using (IDbCommand cmd = cnn.CreateCommand())
            {
                // Both conditions must hold, so a matching group id under a different owner yields
                // nothing.
                cmd.CommandText = "SELECT * FROM `groups` WHERE `idOwner` = @ownerId AND `idCategory` = @groupId";

                cmd.AddParameter("@ownerId", DbType.Int32).Value = divisionOf;
                cmd.AddParameter("@groupId", DbType.Int32).Value = groupId;

                using (IDataReader rdr = cmd.ExecuteReader())
                {
                    while (rdr.Read())
                    {
                        Group group = new Group
                        {
                            GroupId = (int)rdr["idCategory"],
                            Name = (string)rdr["name"]
                        };

                        if (rdr["notice"] != DBNull.Value)
                        {
                            group.Notes = (string)rdr["notice"];
                        }

                        yield return group;
                    }
                }
            }
        }
    }
}
