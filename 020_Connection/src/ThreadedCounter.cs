/*
 * Counts progress the same way as RetryCounter, but for a synchronous operation, which RunAsync
 * starts as a long-running task. The LongRunning option hints the scheduler to give the operation
 * its own thread instead of a pool thread. Through the interface, GetPort reports the total and
 * GetTimeout the steps done so far.
 */
using System;
using System.Threading.Tasks;

internal sealed class ThreadedCounter : IPanelSession
{
   private readonly CommandBuilder builder;
   private readonly int total;
   private readonly Action<Action> operation;
   private int progress;

   internal ThreadedCounter ( CommandBuilder commandBuilder, int count, Action<Action> work )
   {
      builder = commandBuilder;
      total = count;
      operation = work;
   }

   /// <summary>
   /// Called from the operation on the task's thread, not on the thread that called RunAsync.
   /// </summary>
   private void OnStep ()
   {
      progress++;
      builder.ReportCompletion();
   }

   private void RunOperation ()
   {
      operation ( OnStep );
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
      // ConfigureAwait(false) lets the final assignment and notification run without returning to
      // the caller's context. An exception from the operation surfaces here and skips both.
      await Task.Factory.StartNew ( RunOperation, TaskCreationOptions.LongRunning ).ConfigureAwait ( false );
      progress = total;
      builder.ReportCompletion();
   }
}
