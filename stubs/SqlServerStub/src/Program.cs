using System;
using System.Data.Common;
using System.IO;

namespace SqlServerStub
{
	/// <summary>
	/// mono SqlServerStub.exe &lt;database file&gt; [script.sql ...]: creates the database file if
	/// missing and runs each T-SQL script on it, batch by batch.
	/// </summary>
	internal static class Program
	{
		private static int Main(string[] args)
		{
			if (args.Length < 1)
			{
				Console.Error.WriteLine("usage: mono SqlServerStub.exe <database file> [script.sql ...]");
				return 2;
			}

			var builder = new DbConnectionStringBuilder();
			builder["Data Source"] = Path.GetFullPath(args[0]);

			using (var connection = new StubConnection { ConnectionString = builder.ConnectionString })
			{
				connection.Open();
				for (int i = 1; i < args.Length; i++)
				{
					try
					{
						using (DbCommand command = connection.CreateCommand())
						{
							command.CommandText = File.ReadAllText(args[i]);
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
