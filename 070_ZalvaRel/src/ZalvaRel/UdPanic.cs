using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace ZalvaRel
{
  /// <summary>
  /// Last resort for failures the program cannot go on after: the failure is traced, shown to the
  /// user when the program is interactive, and the process ends.
  /// </summary>
  public static class UdPanic
  {
    private static bool interactive;

    /// <summary>
    /// Called once at start; interactive programs show the failure before ending.
    /// </summary>
    public static void Initialize(bool interactive)
    {
      UdPanic.interactive = interactive;
    }

    public static void AlarmAndTerminate(Exception exception)
    {
      Trace.TraceError(exception.ToString());
      if (interactive)
      {
        MessageBox.Show(exception.Message, AppDomain.CurrentDomain.FriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
      Environment.Exit(1);
    }
  }
}
