/*
 * Runs a one-shot delayed callback: StartTimer creates a timer, records it in a shared list and
 * arms it to fire once, and when it fires the timer is disposed on the thread pool while the
 * stored handler is invoked with null.
 */
using  System.Collections.Generic;
using  System.Threading;

internal sealed class CallbackTimer {
    private readonly ExceptionHandler handler;
    public CallbackTimer(ExceptionHandler callback) {
        handler = callback;
    }
    public void StartTimer(int delay) {
        Timer timer = null;
        try {
            timer = new Timer(OnTimer);
        } finally {
            if (timer != null) {
                // The timer is listed before it is armed, so DisposeTimer always finds it in the
                // list to remove.
                lock (activeTimers) activeTimers.Add(timer);
                timer.Change(delay, Timeout.Infinite);
            }
        }
    }
    /// <summary>
    /// Holds every armed timer until DisposeTimer removes it; shared by all instances and guarded
    /// by locking the list itself.
    /// </summary>
    private static readonly List<Timer> activeTimers = new System.Collections.Generic.List<Timer>();
    private static void DisposeTimer(object state) {
        Timer timer = (Timer) state;
        timer.Dispose();
        lock (activeTimers) activeTimers.Remove(timer);
    }
    private void OnTimer(object state) {
        System.Threading.ThreadPool.QueueUserWorkItem(DisposeTimer, state);
        handler.Invoke(null);
    }
}
