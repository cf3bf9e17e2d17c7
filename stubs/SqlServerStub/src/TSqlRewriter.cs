// SqlServerStub (a stand-in for SQL Server, which can't be had here): stands in for SQL Server's T-SQL dialect,
// rewriting the constructs the suite's code sends into SQLite's.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStub
{
	/// <summary>
	/// Rewrites the T-SQL constructs the suite's code sends into SQLite's dialect. String literals
	/// are left as they are and comments are dropped; anything not listed here is handed on
	/// unchanged (SQLite already takes [quoted] names and @parameters).
	/// </summary>
	public static class TSqlRewriter
	{
		private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.CultureInvariant;

		private static readonly Regex BatchSeparator = new Regex(@"^[ \t]*GO[ \t]*\r?$", Options | RegexOptions.Multiline);

		// N'text' is a plain literal here; the literal itself is masked as \u0001n\u0002.
		private static readonly Regex UnicodePrefix = new Regex(@"(?<![\w@#$])N(?=\u0001)", Options);

		// USE [db] switches database; one file holds one database.
		private static readonly Regex Use = new Regex(@"(^|;)\s*USE\s+(\[[^\]]*\]|\w+)\s*;?", Options | RegexOptions.Multiline);

		// Schema prefixes, with an optional database before them: [db].[dbo].t, dbo.t, Core.t, Tasks.t...
		private static readonly Regex Schema = new Regex(@"(?<![\w\].])(?:(?:\[[^\[\]]+\]|\w+)\.)?(?:\[(?:dbo|(?-i:Core|Tasks|Log|Panels|UD|pessoa))\]|\b(?:dbo|(?-i:Core|Tasks|Log|Panels|UD|pessoa)))\.(?=[\[\w])", Options);

		// Script DDL: an identity column is declared INTEGER, which SQLite numbers by itself when the
		// column is the primary key (inline or as the table's PRIMARY KEY constraint).
		private static readonly Regex Identity = new Regex(@"\[?\b(?:big|small|tiny)?int\b\]?\s+IDENTITY\b(?:\s*\(\s*\d+\s*,\s*\d+\s*\))?", Options);
		// A bracketed type with a size, [nvarchar](50), is read by SQLite as a name and loses its size.
		private static readonly Regex BracketedSizedType = new Regex(@"\[((?:n?var)?char|(?:var)?binary|decimal|numeric|float|datetime2|datetimeoffset|time)\](?=\s*\()", Options);
		private static readonly Regex MaxSize = new Regex(@"\(\s*max\s*\)", Options);
		private static readonly Regex Clustered = new Regex(@"\s+(?:NON)?CLUSTERED\b", Options);
		// A key that ignores a repeated row (WITH (IGNORE_DUP_KEY = ON)) is SQLite's key ON CONFLICT IGNORE.
		private static readonly Regex IgnoreDuplicateKey = new Regex(@"\s+WITH\s*\(\s*IGNORE_DUP_KEY\s*=\s*ON\s*\)", Options);

		private static readonly Regex CastBinary = new Regex(@"\bAS\s+\[?(?:var)?binary\]?(?:\s*\(\s*(?:\d+|max)\s*\))?", Options);
		private static readonly Regex Now = new Regex(@"\b(?:GETDATE|SYSDATETIME)\s*\(\s*\)", Options);
		private static readonly Regex LastIdentity = new Regex(@"\bSCOPE_IDENTITY\s*\(\s*\)|@@IDENTITY\b", Options);
		// SQLite has no database-wide row version; the connection's change counter stands for it.
		private static readonly Regex DatabaseTimestamp = new Regex(@"@@DBTS\b", Options);
		// The database's name is the connection's Initial Catalog.
		private static readonly Regex DatabaseName = new Regex(@"\bDB_NAME\s*\(\s*\)", Options);
		// Schemas are dropped from names, so CREATE SCHEMA has nothing to do.
		private static readonly Regex CreateSchema = new Regex(@"\bCREATE\s+SCHEMA\s+(?:\[[^\]]*\]|\w+)", Options);
		private static readonly Regex IsNull = new Regex(@"\bISNULL\s*\(", Options);
		// DATALENGTH of a blob is SQLite's LENGTH; SET col.WRITE(@x, NULL, 0) appends @x to col, kept a blob.
		private static readonly Regex DataLength = new Regex(@"\bDATALENGTH\s*\(", Options);
		private static readonly Regex WriteAppend = new Regex(@"(\[\w+\]|\b\w+)\.WRITE\s*\(\s*(@\w+)\s*,\s*NULL\s*,\s*0\s*\)", Options);
		// Table hints (FROM dbo.Items AS i WITH (SNAPSHOT)) mean nothing to SQLite; CONVERT(type, x) of a plain operand is CAST(x AS type).
		private static readonly Regex TableHint = new Regex(@"\s+WITH\s*\(\s*(?:NOLOCK|SNAPSHOT|READUNCOMMITTED|ROWLOCK|UPDLOCK|HOLDLOCK)\s*\)", Options);
		private static readonly Regex ConvertCall = new Regex(@"\bCONVERT\s*\(\s*(\w+)(?:\s*\(\s*\d+\s*\))?\s*,\s*([^(),]+?)\s*\)", Options);
		// SQL Server compares uniqueidentifier values whatever the case of their text; SQLite keeps
		// them as text (the scripts write upper case, parameters and NEWID lower case), so a column
		// of that type compares without case.
		private static readonly Regex GuidColumn = new Regex(@"(?<!\bAS|@\w+)(\s+)(\[?uniqueidentifier\]?)(?=\s*(?:NOT\b|NULL\b|,|\)|PRIMARY\b|DEFAULT\b|CONSTRAINT\b|UNIQUE\b))", Options);
		private static readonly Regex NewId = new Regex(@"\bNEWID\s*\(\s*\)", Options);
		private static readonly Regex InsertWithoutInto = new Regex(@"\bINSERT\s+(?!INTO\b|ON\b|OR\b)(?=[\[\w])", Options);
		private static readonly Regex DeleteWithoutFrom = new Regex(@"(?<!\bON\s+)\bDELETE\s+(?!FROM\b|ON\b|CASCADE\b|NO\b|SET\b|RESTRICT\b)(?=[\[\w])", Options);

		private static readonly Regex IfExists = new Regex(@"\bIF\s+(NOT\s+)?EXISTS\s*\(", Options);
		private static readonly Regex InsertValues = new Regex(@"\G\s*(BEGIN\s+)?(INSERT\s+INTO\s+[^()]+?\s*\([^()]*\))\s*VALUES\s*\(", Options);
		private static readonly Regex BlockEnd = new Regex(@"\G(\s*;)?\s*END\b", Options);
		private static readonly Regex Output = new Regex(@"\s+OUTPUT\s+(INSERTED\.\[?\w+\]?(?:\s*,\s*INSERTED\.\[?\w+\]?)*)", Options);
		private static readonly Regex Top = new Regex(@"\bSELECT(\s+DISTINCT)?\s+TOP\s*(?:\(\s*([^()]+?)\s*\)|(\d+))\s+", Options);

		// SQLite has no stored procedures: CREATE PROCEDURE name [parameters] AS body keeps the body in
		// this table, and a StoredProcedure command (StubCommand) runs it with the command's parameters.
		public const string Procedures = "sqlserverstub_procedures";
		private static readonly Regex CreateProcedure = new Regex(@"\bCREATE\s+PROC(?:EDURE)?\s+(?:(?:\[[^\]]*\]|\w+)\.)?\[?(\w+)\]?[^;]*?\bAS\b\s*([^;]*)", Options);

		// CREATE TRIGGER name ON table AFTER INSERT AS [SET NOCOUNT ON] statement is SQLite's row trigger: the
		// statement reads the inserted rows (inserted) as the row just inserted. So is one INSTEAD OF INSERT or
		// DELETE (on a view): its FROM inserted (deleted) goes and inserted.c (deleted.c) is the row's NEW.c (OLD.c).
		private static readonly Regex CreateTrigger = new Regex(@"\bCREATE\s+TRIGGER\s+(\[[^\]]*\]|\w+)\s+ON\s+(\[[^\]]*\]|\w+)\s+(AFTER\s+INSERT|INSTEAD\s+OF\s+(?:INSERT|DELETE))\s+AS\s+(?:SET\s+NOCOUNT\s+ON\s+)?([^;]*)", Options);
		private static readonly Regex Inserted = new Regex(@"\binserted\b", Options);
		private static readonly Regex RowTable = new Regex(@"\s+FROM\s+(?:inserted|deleted)\b|\b(?:(?<new>inserted)|(?<old>deleted))\.", Options);

		/// <summary>
		/// Splits a script on lines holding only GO; empty batches are dropped.
		/// </summary>
		public static IList<string> SplitBatches(string script)
		{
			return BatchSeparator.Split(script ?? string.Empty).Where(x => !string.IsNullOrWhiteSpace(x)).ToList();
		}

		public static string Rewrite(string sql, string database = "")
		{
			if (string.IsNullOrWhiteSpace(sql))
				return sql;

			var literals = new List<string>();
			string s = Mask(sql, literals);
			s = CreateProcedure.Replace(s, m =>
			{
				literals.Add("'" + Unmask(m.Groups[2].Value.Trim(), literals).Replace("'", "''") + "'");
				return "CREATE TABLE IF NOT EXISTS [" + Procedures + "] ([name] TEXT PRIMARY KEY, [body] TEXT); INSERT OR REPLACE INTO [" +
					Procedures + "] VALUES ('" + ProcedureName(m.Groups[1].Value) + "', \u0001" + (literals.Count - 1) + "\u0002)";
			});

			s = UnicodePrefix.Replace(s, string.Empty);
			s = Use.Replace(s, "$1");
			s = CreateSchema.Replace(s, string.Empty);
			s = Schema.Replace(s, string.Empty);
			s = CreateTrigger.Replace(s, m => "CREATE TRIGGER " + m.Groups[1].Value + " " + m.Groups[3].Value + " ON " + m.Groups[2].Value + " FOR EACH ROW BEGIN " +
				(m.Groups[3].Value.StartsWith("AFTER", System.StringComparison.OrdinalIgnoreCase)
					? Inserted.Replace(m.Groups[4].Value.TrimEnd(), "(SELECT * FROM " + m.Groups[2].Value + " WHERE rowid = NEW.rowid)")
					: RowTable.Replace(m.Groups[4].Value.TrimEnd(), r => r.Groups["new"].Success ? "NEW." : r.Groups["old"].Success ? "OLD." : string.Empty)) + "; END");
			s = Identity.Replace(s, "INTEGER");
			s = BracketedSizedType.Replace(s, "$1");
			s = MaxSize.Replace(s, string.Empty);
			s = Clustered.Replace(s, string.Empty);
			s = IgnoreDuplicateKey.Replace(s, " ON CONFLICT IGNORE");
			s = CastBinary.Replace(s, "AS BLOB");
			s = Now.Replace(s, "(strftime('%Y-%m-%d %H:%M:%f','now','localtime'))");
			s = LastIdentity.Replace(s, "last_insert_rowid()");
			s = DatabaseTimestamp.Replace(s, "total_changes()");
			s = DatabaseName.Replace(s, "'" + (database ?? string.Empty).Replace("'", "''") + "'");
			s = IsNull.Replace(s, "IFNULL(");
			s = DataLength.Replace(s, "LENGTH(");
			s = WriteAppend.Replace(s, "$1 = CAST($1 || $2 AS BLOB)");
			s = TableHint.Replace(s, string.Empty);
			s = ConvertCall.Replace(s, "CAST($2 AS $1)");
			s = GuidColumn.Replace(s, "$1$2 COLLATE NOCASE");
			s = NewId.Replace(s, "lower(hex(randomblob(4))||'-'||hex(randomblob(2))||'-'||hex(randomblob(2))||'-'||hex(randomblob(2))||'-'||hex(randomblob(6)))");
			s = InsertWithoutInto.Replace(s, "INSERT INTO ");
			s = DeleteWithoutFrom.Replace(s, "DELETE FROM ");
			s = RewriteIfExists(s);
			s = RewriteOutput(s);
			s = RewriteTop(s);

			return Unmask(s, literals);
		}

		/// <summary>
		/// A procedure's name without schema and brackets: [dbo].[cog_user_del] is cog_user_del.
		/// </summary>
		public static string ProcedureName(string name)
		{
			return name.Substring(name.LastIndexOf('.') + 1).Trim('[', ']');
		}

		private static string Unmask(string s, List<string> literals)
		{
			return Regex.Replace(s, @"\u0001(\d+)\u0002", m => literals[int.Parse(m.Groups[1].Value)]);
		}

		/// <summary>
		/// Replaces each string literal with a numbered mark and drops comments, so the rewrites
		/// never touch text inside quotes.
		/// </summary>
		private static string Mask(string sql, List<string> literals)
		{
			var result = new StringBuilder(sql.Length);
			for (int i = 0; i < sql.Length; i++)
			{
				char c = sql[i];
				if (c == '\'')
				{
					// A doubled quote stays inside the literal.
					int end = i + 1;
					while (end < sql.Length && (sql[end] != '\'' || end + 1 < sql.Length && sql[end + 1] == '\''))
						end += sql[end] == '\'' ? 2 : 1;
					literals.Add(sql.Substring(i, System.Math.Min(end + 1, sql.Length) - i));
					result.Append('\u0001').Append(literals.Count - 1).Append('\u0002');
					i = end;
				}
				else if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
				{
					while (i < sql.Length && sql[i] != '\n')
						i++;
					result.Append('\n');
				}
				else if (c == '/' && i + 1 < sql.Length && sql[i + 1] == '*')
				{
					int end = sql.IndexOf("*/", i + 2, System.StringComparison.Ordinal);
					i = end < 0 ? sql.Length : end + 1;
					result.Append(' ');
				}
				else
					result.Append(c);
			}
			return result.ToString();
		}

		/// <summary>
		/// IF [NOT] EXISTS (query) [BEGIN] INSERT INTO t (columns) VALUES (values) [END] becomes
		/// INSERT INTO t (columns) SELECT values WHERE [NOT] EXISTS (query).
		/// </summary>
		private static string RewriteIfExists(string s)
		{
			for (Match match = IfExists.Match(s); match.Success; match = IfExists.Match(s, match.Index + 1))
			{
				int queryOpen = match.Index + match.Length - 1;
				int queryClose = MatchingParenthesis(s, queryOpen);
				Match insert = queryClose < 0 ? Match.Empty : InsertValues.Match(s, queryClose + 1);
				if (!insert.Success)
					continue;

				int valuesOpen = insert.Index + insert.Length - 1;
				int valuesClose = MatchingParenthesis(s, valuesOpen);
				if (valuesClose < 0)
					continue;

				int end = valuesClose + 1;
				string tail = string.Empty;
				if (insert.Groups[1].Success)
				{
					Match blockEnd = BlockEnd.Match(s, end);
					if (!blockEnd.Success)
						continue;
					end = blockEnd.Index + blockEnd.Length;
					tail = blockEnd.Groups[1].Value;
				}

				string replacement = insert.Groups[2].Value + " SELECT " + s.Substring(valuesOpen + 1, valuesClose - valuesOpen - 1) +
					" WHERE " + (match.Groups[1].Success ? "NOT " : string.Empty) + "EXISTS " + s.Substring(queryOpen, queryClose - queryOpen + 1) + tail;
				s = s.Substring(0, match.Index) + replacement + s.Substring(end);
			}
			return s;
		}

		/// <summary>
		/// INSERT ... OUTPUT INSERTED.c VALUES (...) becomes INSERT ... VALUES (...) RETURNING c.
		/// </summary>
		private static string RewriteOutput(string s)
		{
			for (Match match = Output.Match(s); match.Success; match = Output.Match(s))
			{
				string columns = Regex.Replace(match.Groups[1].Value, @"INSERTED\.", string.Empty, Options);
				s = s.Remove(match.Index, match.Length);
				int end = StatementEnd(s, match.Index);
				s = s.Insert(end, " RETURNING " + columns);
			}
			return s;
		}

		/// <summary>
		/// SELECT TOP (n) ... becomes SELECT ... LIMIT n, at the end of that SELECT (a subquery ends
		/// at its closing parenthesis).
		/// </summary>
		private static string RewriteTop(string s)
		{
			for (Match match = Top.Match(s); match.Success; match = Top.Match(s))
			{
				string limit = match.Groups[2].Success ? match.Groups[2].Value : match.Groups[3].Value;
				s = s.Remove(match.Index, match.Length).Insert(match.Index, "SELECT" + match.Groups[1].Value + " ");
				int end = StatementEnd(s, match.Index);
				s = s.Insert(end, " LIMIT " + limit);
			}
			return s;
		}

		private static int StatementEnd(string s, int from)
		{
			int depth = 0;
			for (int i = from; i < s.Length; i++)
			{
				if (s[i] == '(')
					depth++;
				else if (s[i] == ')' && depth-- == 0)
					return i;
				else if (s[i] == ';' && depth == 0)
					return i;
			}
			return s.TrimEnd().Length;
		}

		private static int MatchingParenthesis(string s, int open)
		{
			int depth = 0;
			for (int i = open; i < s.Length; i++)
			{
				if (s[i] == '(')
					depth++;
				else if (s[i] == ')' && --depth == 0)
					return i;
			}
			return -1;
		}
	}
}
