/*
 * Callback signature taking a sender, an action to run and its state.
 */
using System;

internal delegate void DeferredCallback(object sender, Action<object> action, object state);
