/*
 * Runs one request with a timeout and a fixed number of resends, and reports the outcome to the
 * completion handler once. Send creates an unarmed Timer and passes it to the send handler along
 * with OnSent, which arms it. If the timer fires while still current, OnTimeout resends while
 * retries remain, else completes with no response and no error. Complete, Fail, a timeout and a
 * throwing send race through a compare-and-set on the result slot, so only the first reaches the
 * handler.
 */
using System;
using System.Threading;

internal sealed class RetryTimer : IDisposable
{
    private readonly SendHandler _send;
    private readonly int _timeoutMilliseconds;
    private readonly ResponseHandler _completed;
    private readonly object _state;
    private int _retries;
    private readonly AtomicSlot<byte[]> _result = new AtomicSlot<byte[]>();
    private readonly AtomicSlot<Timer> _timer = new AtomicSlot<Timer>();

    public RetryTimer(int timeoutMilliseconds, int retries, SendHandler send, ResponseHandler completed, object state)
    {
        _send = send;
        _timeoutMilliseconds = timeoutMilliseconds;
        _retries = retries;
        _completed = completed;
        _state = state;
    }

    /// <summary>
    /// Marks a finish without a response so later completions see the result slot as taken.
    /// </summary>
    private static readonly byte[] EmptyResult = new byte[0];

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    public void Start()
    {
        Send();
    }

    public void Complete(byte[] response)
    {
        var timer = _timer.Exchange(null);
        if (timer != null)
        {
            timer.Dispose();
        }

        if (_result.CompareAndSet(null, response))
        {
            _completed(_state, response, null);
        }
    }

    public void Fail(Exception error)
    {
        var timer = _timer.Exchange(null);
        if (timer != null)
        {
            timer.Dispose();
        }

        if (_result.CompareAndSet(null, EmptyResult))
        {
            _completed(_state, null, error);
        }
    }

    private void OnTimeout(object state)
    {
        var timer = (Timer)state;
        if (!_timer.CompareAndSet(timer, null))
        {
            return;
        }

        timer.Dispose();
        // With retries 2 the request is sent at most three times.
        if (_retries > 0 && _result.Get() == null)
        {
            _retries--;
            Send();
            return;
        }

        if (_result.CompareAndSet(null, EmptyResult))
        {
            _completed(_state, null, null);
        }
    }

    private void OnSent(object state)
    {
        var timer = (Timer)state;
        // Ignores acknowledgements for a timer that has since been replaced or cleared; the catch
        // covers a timer disposed by another thread after this check.
        if (timer != _timer.Get())
        {
            return;
        }

        try
        {
            timer.Change(_timeoutMilliseconds, Timeout.Infinite);
        }
        catch (ObjectDisposedException)
        {
        }
    }

    private void Send()
    {
        // This constructor leaves the timer unscheduled and uses the timer itself as callback
        // state, which OnTimeout and OnSent rely on.
        var timer = new Timer(OnTimeout);
        _timer.CompareAndSet(null, timer);
        // A result that arrived meanwhile stops the resend.
        if (_result.Get() != null)
        {
            _timer.CompareAndSet(timer, null);
            timer.Dispose();
            return;
        }
        try
        {
            _send(_state, OnSent, timer);
        }
        catch (Exception e)
        {
            _timer.CompareAndSet(timer, null);
            timer.Dispose();
            if (_result.CompareAndSet(null, EmptyResult))
            {
                _completed(_state, null, e);
            }
        }
    }

    private void Dispose(bool disposing)
    {
        if (disposing)
        {
            var timer = _timer.Exchange(null);
            if (timer != null)
            {
                timer.Dispose();
            }
        }
    }
}
