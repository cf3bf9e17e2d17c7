/*
 * Empty trace hook; calls to Trace are compiled out unless DEBUG is defined.
 */
using System.Diagnostics;

internal sealed class DebugTrace {
	public DebugTrace()
	{
	}

	[Conditional("DEBUG")]
	public static void Trace(string message)
	{
	}
}
