/*
 * Wraps an action in one of two ways, primary or secondary.
 */
using System;

internal interface IActionWrapper
{
    Action WrapPrimary(Action action);
    Action WrapSecondary(Action action);
}
