/*
 * Provides a logging API whose methods do nothing. Every message method carries
 * [Conditional("LOG")] and has an empty body, so calls and their argument evaluation are left out
 * unless the caller is built with LOG defined, and even then nothing is written. Dump is not
 * conditional and returns null.
 */
using System;
using System.Diagnostics;

namespace IXRIREL.Utilities
{
	public static class Log
	{
		/// <summary>
		/// Because of the Conditional attribute, arguments passed here are not evaluated in builds
		/// without LOG, so they must not carry side effects the caller depends on.
		/// </summary>
		[Conditional("LOG")]
		public static void Debug(object message)
		{
		}

		[Conditional("LOG")]
		public static void Debug(object message, Exception exception)
		{
		}

		[Conditional("LOG")]
		public static void DebugFormat(string format, params object[] args)
		{
		}

		[Conditional("LOG")]
		public static void DebugIf(bool condition, string format, params object[] args)
		{
		}

		[Conditional("LOG")]
		public static void Error(object message)
		{
		}

		[Conditional("LOG")]
		public static void Error(object message, Exception exception)
		{
		}

		[Conditional("LOG")]
		public static void ErrorFormat(string format, params object[] args)
		{
		}

		[Conditional("LOG")]
		public static void ErrorIf(bool condition, string format, params object[] args)
		{
		}

		[Conditional("LOG")]
		public static void Fatal(object message)
		{
		}

		[Conditional("LOG")]
		public static void Fatal(object message, Exception exception)
		{
		}

		[Conditional("LOG")]
		public static void FatalFormat(string format, params object[] args)
		{
		}

		[Conditional("LOG")]
		public static void FatalIf(bool condition, string format, params object[] args)
		{
		}

		[Conditional("LOG")]
		public static void Info(object message)
		{
		}

		[Conditional("LOG")]
		public static void Info(object message, Exception exception)
		{
		}

		[Conditional("LOG")]
		public static void InfoFormat(string format, params object[] args)
		{
		}

		[Conditional("LOG")]
		public static void InfoIf(bool condition, string format, params object[] args)
		{
		}

		[Conditional("LOG")]
		public static void Warn(object message)
		{
		}

		[Conditional("LOG")]
		public static void Warn(object message, Exception exception)
		{
		}

		[Conditional("LOG")]
		public static void WarnFormat(string format, params object[] args)
		{
		}

		[Conditional("LOG")]
		public static void WarnIf(bool condition, string format, params object[] args)
		{
		}

		[Conditional("LOG")]
		public static void Print(string message)
		{
		}

		[Conditional("LOG")]
		public static void Print(string format, params object[] args)
		{
		}

		public static string Dump(byte[] buffer)
		{
			// Passes the whole buffer; a null buffer throws here when Length is read.
			return Dump(buffer, 0, buffer.Length);
		}

		public static string Dump(byte[] buffer, int offset, int count)
		{
			// Returns null for any input, so callers must handle a null string.
			return null;
		}
	}
}
