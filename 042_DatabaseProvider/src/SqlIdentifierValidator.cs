/*
 * Checks SQL identifier tokens. IsReservedOrUnsafe flags a token that is in a case-insensitive
 * word set or contains a space, plus, minus or quote character. UnquoteIdentifier strips one pair
 * of matching delimiters and then validates the remaining characters by position: first, middle
 * and last each have their own allowed set. Inside delimiters, the other quote kind is also
 * allowed, and so is a space in middle positions. UnquoteIdentifier signals a bad character by
 * throwing ArgumentException instead of returning a flag.
 */
using System;
using System.Collections.Generic;

internal sealed class SqlIdentifierValidator
{
	/// <summary>
	/// Built per instance from the static array, with case-insensitive comparison, so "asc" matches
	/// ASC; repeated entries collapse into one.
	/// </summary>
	private readonly HashSet<string> m_ReservedWords = new HashSet<string>(ReservedWords, StringComparer.OrdinalIgnoreCase);

	private static readonly string[] ReservedWords = {
		"ABSOLUTE", "ACTION", "ADA", "ADD", "ADMIN", "AFTER", "ALWAYS", "ASC", "ASSERTION", "ASSIGNMENT", "AT", "ATTRIBUTE", "ATTRIBUTES",
		"BACKUP", "BEFORE", "BERNOULLI", "BREADTH", "BROWSE",
		"CASCADE", "CASE1", "CASE2", "CATALOG", "CATALOG_NAME", "CHAIN", "CHARACTERISTICS", "CHARACTERS", "CHARACTER_LENGTH", "CHARACTER_SET_CATALOG", "CHARACTER_SET_NAME", "CHARACTER_SET_SCHEMA", "CHAR_LENGTH", "CHECKED", "CHECKPOINT", "CLASS_ORIGIN", "COBOL", "CODE_UNITS", "COLLATION", "COLLATION_CATALOG", "COLLATION_NAME", "COLLATION_SCHEMA", "COLUMN1", "COLUMN2", "COLUMN_NAME", "COMMAND_FUNCTION", "COMMAND_FUNCTION_CODE", "COMMITTED", "COMPRESSION", "CONDITION_IDENTIFIER", "CONDITION_NUMBER", "CONNECT", "CONNECTION_NAME", "CONSTRAINT_CATALOG", "CONSTRAINT_NAME", "CONSTRAINT_ORIGIN", "CONSTRAINT_SCHEMA", "CONTAINS", "CONTINUE2", "CONVERT", "CORRESPONDING", "CREATEDB", "CREATEROLE", "CROSS", "CSV", "CURRENT_PATH", "CURRENT_USER1", "CURSOR_NAME", "CYCLE", "DATA", "DATABASE", "DATETIME_INTERVAL_CODE", "DATETIME_INTERVAL_PRECISION", "DECLARE", "DEFAULTS", "DEFERRABLE", "DEFERRED", "DEFINED", "DEFINER", "DEGREE", "DEPTH", "DEREF", "DESEND", "DESC", "DESCRIPTOR", "DESTROY", "DESTRUCTOR", "DETERMINISTIC", "DIAGNOSTICS", "DICTIONARY", "DISCONNECT", "DISPATCH", "DYNAMIC_FUNCTION", "DYNAMIC_FUNCTION_CODE",
		"EACH", "ENCRYPTED", "END-EXEC3", "EQUALS", "ERRLVL", "ESCAPED", "EVERY", "EXCEPTION", "EXCLUDING", "EXCLUSIVE", "EXEC4", "EXECUTE", "EXISTING", "EXP5", "EXTERNAL", "EXTRACT",
		"FILLFACTOR", "FIRST2", "FORTRAN", "FOUND3", "FREE", "FREETEXTTABLE", "FS", "FULLTEXTTABLE", "FUNCTION",
		"GENERAL", "GENERATED", "GET", "GO", "GOTO", "GRANTED", "GROUPING", "HAVING1", "HIERARCHY", "HOLD", "HOUR", "HOST", "IDENTITY_INSERT",
		"IDENTITYCOL", "IF", "IMMEDIATE", "IMPLEMENTATION", "INCLUDE2", "INCLUDING", "INCREMENT", "INDEX", "INDITATOR", "INFILE", "INITIALIZE", "INITIALLY", "INSERT", "INSTANCE", "INSTEAD", "INTERSECTION", "INVOKER", "ISOLATION",
		"K", "KEY TYPE", "KEY_MEMBER", "KEY_TYPE",
		"LANCASTER", "LEVEL", "LIBRARY", "LIKE3", "LIMIT", "LINENO", "LOAD", "LOCATION", "LOCATOR", "LOCK", "LOWER", "LT",
		"M", "MAP", "MATCH", "MATCHED", "MAX3", "MAXVALUE", "MERGE", "MESSAGE_LENGTH", "MESSAGE_OCTET_LENGTH", "MESSAGE_TEXT", "MIN2", "MINUTE", "MINVALUE", "MOD3", "MODE", "MODIFIES3", "MODIFY",
		"MONTH", "MORE", "MUMPS", "MUST_CHANGE",
		"NAME", "NATIONAL1", "NATIONAL_LENGTH", "NATIONAL_NAME", "NATIONAL_SCALE", "NATIONAL_ULENGTH", "NCHAR", "NCHAR_LENGTH", "NCHAR_NAME", "NCHAR_SCALE", "NEW_TABLE", "NHEADER", "NOAUDIT", "NOCHECK", "NOCOMPRESS", "NON_RESERVED_WORDS", "NONCLUSTERED", "NORMALIZE", "NORMALIZED1", "NOTNULL", "NOWAIT", "NOWHERE", "NULLABLE", "NUMBER", "NUMERIC_LENGTH", "NUMERIC_NAME", "NUMERIC_PRECISION", "NUMERIC_PRECISION_RADIX", "NUMERIC_SCALE",
		"OCTET_LENGTH1", "OCTETS", "OF1", "OFF", "OFFSETS", "OLD_TABLE",
		"PARAMETER", "PARAMETER_MODE", "PARAMETER_NAME", "PARAMETER_ORDINAL_POSITION", "PARAMETER_SPECIFIC_CATALOG", "PARAMETER_SPECIFIC_NAME", "PARAMETER_SPECIFIC_SCHEMA", "PASCAL", "PAD", "PLACING", "PLI", "PRUNE",
		"OPENDATASOURCE", "OPENQUERY", "OPENROWSET", "OPENXML", "OPTION",
		"PATH", "PATINDEX", "PENDANT", "PERCENT3", "PIVOT", "PLAN", "PRINT", "PRIVATE", "PRIVILEGES", "PROC", "PROCEDURE", "PROTECTED", "PUBLIC1",
		"RAW", "RECONFIGURE", "RECONFIGURE", "RECURSIVE", "REF", "REFERENCING1", "REN", "REPEATABLE", "REPLICATION", "RESTORE", "RESTRICT", "RETURN", "REVOKE", "RIGHT", "ROLE", "ROLLBACK", "ROUTINE_CATALOG", "ROUTINE_NAME", "ROUTINE_SCHEMA", "ROW_COUNT1", "RULE", "RUNTIME",
		"SAVE", "SAVEPOINT", "SCALE", "SCHEMA", "SCHEMA_NAME", "SCOPE", "SCROLL", "SECOND", "SECONDS", "SECTION", "SECURITY", "SELF", "SEQUENCE", "SERIALIZABLE", "SET_IDENTITY_INSERT", "SETS1", "SETUSER", "SHUTDOWN", "SIZE1", "SLEEP4", "SORTED_LIST_ORDER", "SPACE3", "SPACE4", "SPECIFIC", "SPECIFIC_NAME", "SPECIFICTYPE", "SQL_VARIANT_PROPERTY", "STATE", "STATIC", "STATISTICS", "STMTTEXT",
		"TABLE_NAME", "TARGET_RECORD_LENGTH", "TEMP", "TEMPORARY", "TERMINATED", "TESTREPO", "TEXT", "TINYINT", "TINYTEXT", "TO1", "TOTAL_TIMESTAMP", "TOUCHED", "TRACK", "TRACT", "TRANSACTIONS_COMMITTED_R", "TRANSACTIONS_ROLLED_BACK", "TREE", "TSEQUAL", "TYPE1",
		"UKNOWN", "UNCOMMITTED", "UNDER", "UNDO", "UNIQUEIDENTIFIER", "UNTIL", "UPDATETEXT", "UPPER", "URL", "USAGE", "USE", "USER_DEFINED_TYPE_CATALOG", "USER_DEFINED_TYPE_CODE", "USER_DEFINED_TYPE_NAME", "USER_DEFINED_TYPE_SCHEMA", "UTC_DATE", "UTC_TIME", "UTC_TIMESTAMP",
		"VAR", "VARBINARY", "VARCHAR", "VARIABLE", "VARIABLES", "VARYING", "VERBOSE", "VIEW",
		"WAITFOR", "WEEK", "WEEKS", "WHILE1", "WITHIN", "WITHOUT", "WRITE", "WRITETEXT", "WRITING",
		"XMLDATA", "XMLITEM", "XMLROWS",
		"YEAR", "YEARS"
	};

	private static readonly char[] TrickyChars = { ' ', '+', '-', '\'', '"' };

	internal bool IsReservedOrUnsafe(string token)
	{
		// A null token is not in the set, and the null-conditional turns the IndexOfAny comparison
		// into false, so null returns false. For "my-col", the '-' is found at index 2, so the
		// result is true.
		return m_ReservedWords.Contains(token) || token?.IndexOfAny(TrickyChars) >= 0;
	}

	internal string UnquoteIdentifier(string originalToken)
	{
		// Strips delimiters only when the token is longer than two characters and starts and ends
		// with a matching [ ], double-quote or single-quote pair. "[Name]" becomes Name, while
		// "[]" and "[a" stay unchanged.
		string token = originalToken.Length > 2 && (originalToken[0] == '[' && originalToken[originalToken.Length - 1] == ']' || originalToken[0] == '"' && originalToken[originalToken.Length - 1] == '"' || originalToken[0] == '\'' && originalToken[originalToken.Length - 1] == '\'') ? originalToken.Substring(1, originalToken.Length - 2) : originalToken;

		// quote holds the opening delimiter, '[' for brackets, when one was stripped, and '\0'
		// otherwise; the Verify methods treat '\0' as unquoted.
		char quote = originalToken.Length != token.Length ? originalToken[0] : '\0';
		// The token must be non-empty, because token[0] is read unconditionally.
		if (!VerifyFirst(quote, token[0]))
			throw new ArgumentException();

		// Covers indexes 1 through Length-2. A one-character token skips both this loop and the
		// last-character check, and a two-character token gets only the last-character check.
		for (int i = 1; i < token.Length - 1; i++)
			if (!VerifyMiddle(quote, token[i]))
				throw new ArgumentException();

		// Tracing "[first name]": the brackets are stripped, 'f' passes as first, the space passes
		// as middle because quote is '[', and 'e' passes as last, so the result is "first name".
		// Unquoted, the same space throws.
		if (token.Length > 1 && !VerifyLast(quote, token[token.Length - 1]))
			throw new ArgumentException();

		return token;
	}

	private static bool VerifyFirst(char quote, char ch)
	{
		// A digit or '$' can never start an identifier. A quote character can start one only
		// inside the other kind of delimiter: a leading '"' passes inside brackets but fails
		// inside double quotes.
		return char.IsLetter(ch) || ch == '_' || ch == '@' || ch == '#' || quote != 0 && ch != quote && (ch == '"' || ch == '\'');
	}

	private static bool VerifyMiddle(char quote, char ch)
	{
		// '+' and '-' pass here even unquoted, although IsReservedOrUnsafe flags tokens containing
		// them.
		return char.IsLetterOrDigit(ch) || ch == '_' || ch == '@' || ch == '$' || ch == '+' || ch == '-' || (quote != 0 && ch != quote && (ch == '"' || ch == '\'' || ch == ' '));
	}

	private static bool VerifyLast(char quote, char ch)
	{
		// Same set as the middle except the space, so a trailing space fails even inside
		// delimiters.
		return char.IsLetterOrDigit(ch) || ch == '_' || ch == '@' || ch == '$' || ch == '+' || ch == '-' || (quote != 0 && ch != quote && (ch == '"' || ch == '\''));
	}
}
