/*
 * Calls to the empty Trace method are dropped unless DEBUG is defined.
 */
using System.Diagnostics;

sealed class DebugTrace
{
	[Conditional("DEBUG")]
	public static void Trace(string message) { }
}
