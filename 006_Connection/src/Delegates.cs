/*
 * Delegate types shared within the assembly for callbacks, state changes, status synchronization,
 * message handling, and object or panel-control creation.
 */
using System;
using System.Collections.Generic;
using BraleNix.Utilities;
using Ace;
using UdPluginApi.Controls;

internal delegate void VoidCallback();

internal delegate void StateChangeHandler(object sender, StateChangedArgs e);

/// <summary>
/// Because states is passed by ref, a handler may replace the caller's dictionary, not only change
/// its entries.
/// </summary>
internal delegate void SyncStatusHandler(ref Dictionary<string, bool> states, Action<int, string> progress, Action<Exception> warn);

internal delegate void MessageHandler(IMessage message);

internal delegate object ObjectFactory();

internal delegate IPanelControl PanelControlFactory(PanelStatusSync statusSync, int[] ids);
