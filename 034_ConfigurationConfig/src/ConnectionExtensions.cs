/*
 * Small extension helpers: adding typed parameters to a database command, normalizing whitespace
 * in strings, and a depth-first key search over a generic tree of nodes.
 */
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using ConfigurationConfig.Categories;

static class ConnectionExtensions
{
    /// <summary>
    /// The parameter is created by the command itself, so it matches that command's provider. It is
    /// returned so the caller can set its value.
    /// </summary>
    internal static IDbDataParameter AddParameter(this IDbCommand c, string n, DbType t)
    {
        IDbDataParameter param = c.CreateParameter();
        param.ParameterName = n;
        param.DbType = t;
        c.Parameters.Add(param);
        return param;
    }

    internal static IDbDataParameter AddParameter(this IDbCommand c, string n, DbType t, int s)
    {
        IDbDataParameter param = c.CreateParameter();
        param.ParameterName = n;
        param.DbType = t;
        param.Size = s;
        c.Parameters.Add(param);
        return param;
    }

    /// <summary>
    /// True only when the string already equals its normalized form. "a  b" gives false because it
    /// collapses to "a b". A null string also gives false, since it normalizes to "".
    /// </summary>
    internal static bool IsTrimmed(this string s)
    {
        return System.StringComparer.Ordinal.Equals(s, Normalize(s));
    }

    internal static string Normalize(this string s)
    {
        if (string.IsNullOrWhiteSpace(s))
        {
            return string.Empty;
        }
        // Runs of any whitespace become one space before trimming: " a\t\tb " becomes "a b".
        return Regex.Replace(s, @"\s+", " ").Trim();
    }

    /// <summary>
    /// Searches the nodes in order and returns the first match found in each subtree depth-first,
    /// or null when nothing matches or the sequence is empty.
    /// </summary>
    internal static ITreeNode<K, V> FindNode<K, V>(this IEnumerable<ITreeNode<K, V>> nodes, K key)
    {
        foreach (var node in nodes)
        {
            ITreeNode<K, V> n = node.FindInNode(key);
            if (n != null)
                return n;
        }
        return null;
    }

    internal static ITreeNode<K, V> FindInNode<K, V>(this ITreeNode<K, V> node, K key)
    {
        // object.Equals handles null keys on either side. A matching node is returned before its
        // children are searched, so the match closest to the root wins.
        if (!object.Equals(node.Item.Key, key))
            return node.Nodes.FindNode(key);
        return node;
    }
}
