// SqlServerStub (a stand-in for SQL Server, which can't be had here): stands in for running T-SQL scripts on a
// database with SQL Server's tools, as the README's create command and the tests make the programs' databases.
using System;
using System.Data.Common;
using System.IO;

namespace SqlServerStub
{
	/// <summary>
	/// mono SqlServerStub.exe &lt;database file&gt; [--schema=NAME] [script.sql ...]: creates the database
	/// file if missing and runs each T-SQL script on it, batch by batch. The database's name
	/// (DB_NAME()) is the file's name without extension; {0} in a script stands for the schema name,
	/// as the setups fill it in (the application setup is given "UD").
	/// </summary>
	internal static class Program
	{
		private static int Main(string[] args)
		{
			if (args.Length < 1)
			{
				Console.Error.WriteLine("usage: mono SqlServerStub.exe <database file> [--schema=NAME] [script.sql ...]");
				return 2;
			}

			var builder = new DbConnectionStringBuilder();
			builder["Data Source"] = Path.GetFullPath(args[0]);
			builder["Initial Catalog"] = Path.GetFileNameWithoutExtension(args[0]);
			string schema = null;

			using (var connection = new StubConnection { ConnectionString = builder.ConnectionString })
			{
				connection.Open();
				for (int i = 1; i < args.Length; i++)
				{
					if (args[i].StartsWith("--schema=", StringComparison.Ordinal))
					{
						schema = args[i].Substring("--schema=".Length);
						continue;
					}
					try
					{
						using (DbCommand command = connection.CreateCommand())
						{
							string script = File.ReadAllText(args[i]);
							command.CommandText = schema == null ? script : script.Replace("{0}", schema);
							command.ExecuteNonQuery();
						}
					}
					catch (Exception ex)
					{
						Console.Error.WriteLine(args[i] + ": " + ex.Message);
						return 1;
					}
				}
			}
			return 0;
		}
	}
}
