/*
 * Creates an AuthorizationTimer from the stored user service and the caller's two handlers and
 * interval, starts it at once, and returns it as IDisposable, so disposing the result is how the
 * caller ends it.
 */
using System;
using System.Timers;
using ConfigurationConfig.Api;

internal sealed class AuthorizationTimerFactory : IAuthorizationTimerFactory
{
    private readonly IUserService _userService;

    internal AuthorizationTimerFactory(IUserService userService)
    {
        _userService = userService;
    }

    IDisposable IAuthorizationTimerFactory.Start(ElapsedEventHandler handler, ElapsedEventHandler userUnboundHandler, int serviceSessionInterval)
    {
        AuthorizationTimer authorizationTimer = new AuthorizationTimer(_userService, handler, userUnboundHandler, serviceSessionInterval);
        authorizationTimer.Start();
        return authorizationTimer;
    }
}
