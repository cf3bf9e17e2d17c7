/*
 * Runs an asynchronous operation as a panel session that reports progress. The operation receives
 * OnStep as a callback, and each call raises the step count and notifies the builder. When the
 * operation finishes, the count is set to the total and the builder is notified once more. Through
 * the interface, GetPort reports the total and GetTimeout the steps done so far.
 */
using System;
using System.Threading.Tasks;

internal sealed class RetryCounter : IPanelSession
{
   private readonly CommandBuilder builder;
   private readonly int total;
   private readonly Func<Action, Task> operation;
   private int progress;

   internal RetryCounter ( CommandBuilder commandBuilder, int count, Func<Action, Task> work )
   {
      builder = commandBuilder;
      total = count;
      operation = work;
   }

   private void OnStep ()
   {
      progress++;
      builder.ReportCompletion();
   }

   int IPanelSession.GetPort ()
   {
      return total;
   }

   int IPanelSession.GetTimeout ()
   {
      return progress;
   }

   async Task IPanelSession.RunAsync ()
   {
      // If the operation throws, the exception propagates from here and progress stays at the
      // steps counted so far.
      await operation ( OnStep );
      // Setting progress to total makes the final count exact even if the operation called back
      // fewer or more times than count.
      progress = total;
      builder.ReportCompletion();
   }
}
