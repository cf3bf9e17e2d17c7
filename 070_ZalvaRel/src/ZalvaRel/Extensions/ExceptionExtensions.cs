using System;
using System.Reflection;
using System.Windows.Forms;

namespace ZalvaRel.Extensions
{
  public static class ExceptionExtensions
  {
    private static readonly MethodInfo InternalPreserveStackTrace =
      typeof(Exception).GetMethod("InternalPreserveStackTrace", BindingFlags.Instance | BindingFlags.NonPublic);

    /// <summary>
    /// Keeps the exception's stack trace when it is thrown again, so the trace still shows where
    /// it first came from. Where the runtime has no such hook the exception is left as it is.
    /// </summary>
    public static void PreserveStackTrace(this Exception exception)
    {
      if (InternalPreserveStackTrace != null)
      {
        InternalPreserveStackTrace.Invoke(exception, null);
      }
    }

    /// <summary>
    /// Shows the exception's message to the user.
    /// </summary>
    public static void ShowError(this Exception exception)
    {
      MessageBox.Show(exception.Message, AppDomain.CurrentDomain.FriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
    }
  }
}
