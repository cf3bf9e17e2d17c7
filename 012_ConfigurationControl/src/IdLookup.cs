/*
 * Checks a name against a set of integer ids with parameterized queries, reusing one command for
 * every batch. The command comes either from a DbTransactionScope, enlisting it in that
 * transaction, or, through Exists, from a bare connection with a one-id set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvaRel.Extensions;

internal sealed class IdLookup : IDisposable
{
	private readonly IDbCommand command;

	private readonly HashSet<int> ids;

	internal IdLookup(DbTransactionScope scope, IEnumerable<int> ids)
	{
		this.command = scope.CreateCommand();
		// The HashSet drops duplicate ids, so each is bound once.
		this.ids = new HashSet<int>(ids);
	}

	private IdLookup(IDbConnection connection, int id)
	{
		this.command = connection.CreateCommand();
		this.ids = new HashSet<int>();
		this.ids.Add(id);
	}

	internal static bool Exists(string name, int excludedId, IDbConnection connection)
	{
		using (IdLookup lookup = new IdLookup(connection, excludedId))
		{
			return lookup.ExistsInSet(name, 0);
		}
	}

	/// <summary>
	/// Binds ids as numbered parameters from 2 and runs the query once the counter reaches 1000,
	/// that is after 998 ids, then starts a fresh batch; it returns true at the first batch whose
	/// reader yields a row. Example: 2,000 ids run as batches of 998, 998 and 4. An empty set
	/// returns false with no query.
	/// </summary>
	internal bool ExistsInSet(string name, int value)
	{
		this.command.Parameters.Clear();
		int num = 2;
		List<string> list = new List<string>();
		foreach (int id in this.ids)
		{
			string text = string.Format(StringLookup.Lookup(653533959), num++);
			list.Add(text);
			this.command.AddParameter(text, DbType.Int32).Value = id;
			if (num < 1000)
			{
				continue;
			}
			this.AddFilterParameters(name, value);
			this.command.CommandText = string.Format(StringLookup.Lookup(653533979), string.Join(StringLookup.Lookup(653534089), list));
			using (IDataReader dataReader = this.command.ExecuteReader())
			{
				if (dataReader.Read())
				{
					return true;
				}
			}
			this.command.Parameters.Clear();
			list.Clear();
			num = 2;
		}
		if (num <= 2)
		{
			return false;
		}
		this.AddFilterParameters(name, value);
		this.command.CommandText = string.Format(StringLookup.Lookup(653533979), string.Join(StringLookup.Lookup(653534089), list));
		using (IDataReader dataReader = this.command.ExecuteReader())
		{
			return dataReader.Read();
		}
	}

	private void AddFilterParameters(string name, int value)
	{
		this.command.AddParameter(StringLookup.Lookup(653534081), DbType.String, 59).Value = name;
		this.command.AddParameter(StringLookup.Lookup(653582478), DbType.Int32).Value = value;
	}

	void IDisposable.Dispose()
	{
		this.command.Dispose();
	}
}
