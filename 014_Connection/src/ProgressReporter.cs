/*
 * Holds two helpers. `ProgressReporter` rescales raw progress values and passes on only the
 * increase since the previous report. `MessageFactoryProvider` loads a message driver assembly
 * found beside the executing assembly. It checks the driver's protocol type and keeps the driver
 * through a weak reference, so factories can be created without reloading the driver while it is
 * still alive.
 */
using System;

internal sealed class ProgressReporter
{
    private readonly Action<int> _action;
    private readonly int _maxRaw;
    private readonly int _maxRescaled;
    /// <summary>
    /// Last rescaled value passed on, kept so each call reports only the difference.
    /// </summary>
    private int _reportedSoFar;

    internal ProgressReporter(Action<int> action)
        : this(action, 1, 1)
    {
        _action = action;
    }

    internal ProgressReporter(Action<int> action, int maxRaw, int maxRescaled)
    {
        _action = action;
        _maxRaw = maxRaw;
        _maxRescaled = maxRescaled;
    }

    internal void Report(int progress)
    {
        // Rescale value to the proper scale
        progress = (progress * _maxRescaled) / _maxRaw;
        // With `maxRaw` 200 and `maxRescaled` 100, `Report(50)` becomes 25 and invokes 25. A later
        // `Report(120)` becomes 60 and invokes 35. Integer division drops fractions.
        _action.Invoke(progress - _reportedSoFar);
        _reportedSoFar = progress;
    }
}

/// <summary>
/// This is a factory for MessageDrivers.
/// </summary>
internal static class MessageFactoryProvider
{
    /// <summary>
    /// Weak references let the loaded drivers be collected, and a collected driver is reloaded on
    /// the next request.
    /// </summary>
    private static readonly WeakReference SecondaryDriverReference = new WeakReference(null);
    private static readonly WeakReference PrimaryDriverReference = new WeakReference(null);

    internal static Ace.IMessageFactory GetPrimaryFactory()
    {
        return GetDriver(PrimaryDriverReference, @"EvteTix\EvteTix.Panel.Connection.dll", 1096045366).CreateFactory();
    }

    internal static Ace.IMessageFactory GetSecondaryFactory()
    {
        return GetDriver(SecondaryDriverReference, @"EvteTix\EvteTix.Panel.Connection.dll", 1096045364).CreateFactory();
    }

    private static Ace.IMessageDriver GetDriver(WeakReference weakReference, string assembly, int connectionType)
    {
        Ace.IMessageDriver messageDriver = weakReference.Target as Ace.IMessageDriver;
        if (messageDriver == null)
        {
            // The target is checked again under a lock on the reference itself, so concurrent
            // callers load a missing driver at most once per collection.
            lock (weakReference)
            {
                messageDriver = weakReference.Target as Ace.IMessageDriver;
                if (messageDriver == null)
                {
                    weakReference.Target = messageDriver = LoadDriver(assembly, connectionType);
                }
            }
        }

        return messageDriver;
    }

    private static Ace.IMessageDriver LoadDriver(string assembly, int connectionType)
    {
        Ace.IMessageDriver messageDriver;
        try
        {
            // The driver path is taken relative to the directory of this assembly's code base,
            // converted from an escaped URI to a local path.
            messageDriver = Ace.Messages.MessageDriverLoader.LoadDriver(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(new Uri(typeof(MessageFactoryProvider).Assembly.EscapedCodeBase).LocalPath), assembly), false);
        }
        catch (Exception ex)
        {
            throw new System.IO.FileLoadException("Exception trying to load '{0}'", ex);
        }

        // A driver whose protocol type differs from the expected value is rejected, not cached.
        if (messageDriver.ProtocolType != connectionType)
        {
            throw new System.IO.FileLoadException(@"Mismatch protocol type being loaded.");
        }

        return messageDriver;
    }
}
