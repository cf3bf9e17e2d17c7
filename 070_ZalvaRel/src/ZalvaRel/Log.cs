using System;
using System.Diagnostics;

namespace ZalvaRel
{
  /// <summary>
  /// The program's trace log, for messages that belong to no plug-in or task.
  /// </summary>
  public static class Log
  {
    /// <summary>
    /// The plug-in of a message from the program itself.
    /// </summary>
    public static readonly Guid Pluginless = Guid.Empty;

    /// <summary>
    /// The task of a message outside any task.
    /// </summary>
    public const int NoTask = 0;

    /// <summary>
    /// Writes a critical message.
    /// </summary>
    public static void Crit(Guid plugin, int task, string text)
    {
      Trace.TraceError("{0} {1}: {2}", plugin, task, text);
    }
  }
}
