using System;
using System.Diagnostics;

namespace BraleNix.Utilities
{
    /// <summary>
    /// Diagnostic logging
    /// </summary>
    public static class Log
    {
        /// <summary>
        /// Calls to any method marked with this attribute are removed at compile time unless the
        /// calling code defines the LOG symbol. Their arguments are then not evaluated either, so
        /// they must never carry side effects the caller depends on.
        /// </summary>
        [ConditionalAttribute("LOG")]
        public static void Debug(object message)
        {
        }
        [ConditionalAttribute("LOG")]
        public static void Debug(object message, Exception exception)
        {
        }
        [ConditionalAttribute("LOG")]
        public static void DebugFormat(string format, params object[] args)
        {
        }
        [ConditionalAttribute("LOG")]
        public static void DebugIf(bool condition, string format, params object[] args)
        {
        }

        /// <summary>
        /// Same as Debug: with the empty bodies, even builds that define LOG record nothing.
        /// </summary>
        [ConditionalAttribute("LOG")]
        public static void Error(object message)
        {
        }
        [ConditionalAttribute("LOG")]
        public static void Error(object message, Exception exception)
        {
        }
        [ConditionalAttribute("LOG")]
        public static void ErrorFormat(string format, params object[] args)
        {
        }
        [ConditionalAttribute("LOG")]
        public static void ErrorIf(bool condition, string format, params object[] args)
        {
        }

        [ConditionalAttribute("LOG")]
        public static void Fatal(object message)
        {
        }
        [ConditionalAttribute("LOG")]
        public static void Fatal(object message, Exception exception)
        {
        }
        [ConditionalAttribute("LOG")]
        public static void FatalFormat(string format, params object[] args)
        {
        }
        [ConditionalAttribute("LOG")]
        public static void FatalIf(bool condition, string format, params object[] args)
        {
        }

        [ConditionalAttribute("LOG")]
        public static void Info(object message)
        {
        }
        [ConditionalAttribute("LOG")]
        public static void Info(object message, Exception exception)
        {
        }
        [ConditionalAttribute("LOG")]
        public static void InfoFormat(string format, params object[] args)
        {
        }
        [ConditionalAttribute("LOG")]
        public static void InfoIf(bool condition, string format, params object[] args)
        {
        }

        [ConditionalAttribute("LOG")]
        public static void Warn(object message)
        {
        }
        [ConditionalAttribute("LOG")]
        public static void Warn(object message, Exception exception)
        {
        }
        [ConditionalAttribute("LOG")]
        public static void WarnFormat(string format, params object[] args)
        {
        }
        [ConditionalAttribute("LOG")]
        public static void WarnIf(bool condition, string format, params object[] args)
        {
        }

        [ConditionalAttribute("LOG")]
        public static void Print(string message)
        {
        }
        [ConditionalAttribute("LOG")]
        public static void Print(string format, params object[] args)
        {
        }

        /// <summary>
        /// A null buffer throws NullReferenceException here, because Length is read before the
        /// overload is reached.
        /// </summary>
        public static string Dump(byte[] buffer)
        {
            return Dump(buffer, 0, buffer.Length);
        }

        public static string Dump(byte[] buffer, int offset, int count)
        {
            return null;
        }
    }
}
