/*
 * Runs queued actions one at a time on the thread pool. Enqueue adds under the lock and, if the
 * busy flag was free, claims it and schedules RunQueued. Each action receives a Releaser, and only
 * disposing that starts the next action, or clears the flag when the queue is empty. Acquire
 * returns null while another run holds the flag.
 */
using System;
using System.Collections.Generic;
using System.Threading;

internal sealed partial class SerialExecutor
{
    private readonly AtomicFlag _busy = new AtomicFlag(false);
    private readonly Queue<Action<IDisposable>> _queue = new Queue<Action<IDisposable>>();

    public IDisposable Acquire()
    {
        if (!_busy.CompareAndSet(false, true))
        {
            return null;
        }

        return new Releaser(this);
    }

    public void Enqueue(Action<IDisposable> action)
    {
        IDisposable releaser = null;
        lock (_queue)
        {
            _queue.Enqueue(action);
            releaser = Acquire();
        }

        if (releaser != null)
        {
            ThreadPool.QueueUserWorkItem(RunQueued, releaser);
        }
    }

    private void RunNext()
    {
        Action<IDisposable> action = null;
        lock (_queue)
        {
            if (_queue.Count > 0)
            {
                action = _queue.Dequeue();
            }
            else
            {
                _busy.CompareAndSet(true, false);
            }
        }

        if (action != null)
        {
            action(new Releaser(this));
        }
    }

    private sealed class Releaser : IDisposable
    {
        private SerialExecutor _owner;

        internal Releaser(SerialExecutor owner)
        {
            _owner = owner;
        }

        public void Dispose()
        {
            // The exchange makes a second Dispose a no-op; the next action runs on the disposing
            // thread inside this call.
            var owner = Interlocked.Exchange(ref _owner, null);
            if (owner != null)
            {
                GC.SuppressFinalize(this);
                owner.RunNext();
            }
        }
    }
}
