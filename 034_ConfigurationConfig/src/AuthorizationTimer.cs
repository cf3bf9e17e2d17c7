/*
 * Periodically checks one user's authorization state through the user service, starting only when
 * Start is called. Each tick, if the user has expired, the timer stops and the expired handler is
 * raised. If the user is in the pre-expiry window, the timeout handler is raised at most once per
 * instance, guarded by _isHandled. Both checks are skipped when no expired handler was supplied.
 */
using System;
using System.Timers;
using ConfigurationConfig.Api;

internal sealed class AuthorizationTimer : IDisposable
{
    private readonly System.Timers.Timer _timer;
    private readonly IUserService _service;
    private readonly System.Timers.ElapsedEventHandler _expiredHandler;
    private readonly System.Timers.ElapsedEventHandler _timeoutHandler;
    private readonly int _userId;
    private bool _isHandled;


    internal AuthorizationTimer(IUserService svc, System.Timers.ElapsedEventHandler expiredHandler, System.Timers.ElapsedEventHandler timeoutHandler, int userId)
    {
        _service = svc;
        _expiredHandler = expiredHandler;
        _timeoutHandler = timeoutHandler;
        _userId = userId;
        _isHandled = false;
        // The interval is configured in seconds and converted to the milliseconds Timer expects;
        // AutoReset keeps it firing until expiry stops it.
        _timer = new System.Timers.Timer(TimeSpan.FromSeconds(AuthorizationParameters.AuthorizationTimerInterval).TotalMilliseconds);
        _timer.Elapsed += Timer_timeout;
        _timer.AutoReset = true;

    }

    internal void Start()
    {
        _timer.Start();
    }

    void IDisposable.Dispose()
    {
        _timer.Dispose();
    }

    private void Timer_timeout(object sender, ElapsedEventArgs e)
    {
        if (_expiredHandler != null)
        {
            if (_service.IsExpired(_userId))
            {
                _timer.Stop();
                _expiredHandler(this, e);
            }
            // This still runs on the tick that stopped the timer, so both handlers can fire
            // together.
            if (_service.IsPreExpire(_userId) && !_isHandled)
            {
                _isHandled = true;
                _timeoutHandler?.Invoke(this, e);
            }
        }
    }
}
