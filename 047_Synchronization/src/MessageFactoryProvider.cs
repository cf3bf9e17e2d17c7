// Joined from EvteTix 014 (ProgressReporter.cs: its MessageFactoryProvider, the class the connection calls) into the
// IXRIREL family. The family's driver file is named after EvteTix's (EvteTix\EvteTix.Panel.Connection.dll): IXRIREL's code names none.
using System;

/// <summary>
/// This is a factory for MessageDrivers.
/// </summary>
internal static class MessageFactoryProvider
{
    /// <summary>
    /// Weak references let an unused driver be collected and reloaded on the next request.
    /// </summary>
    private static readonly WeakReference SecondaryDriverReference = new WeakReference(null);
    private static readonly WeakReference PrimaryDriverReference = new WeakReference(null);

    internal static Ace.IMessageFactory GetPrimaryFactory()
    {
        return GetDriver(PrimaryDriverReference, @"IXRIREL\IXRIREL.Panel.Connection.dll", 1096045366).CreateFactory();
    }

    internal static Ace.IMessageFactory GetSecondaryFactory()
    {
        return GetDriver(SecondaryDriverReference, @"IXRIREL\IXRIREL.Panel.Connection.dll", 1096045364).CreateFactory();
    }

    private static Ace.IMessageDriver GetDriver(WeakReference weakReference, string assembly, int connectionType)
    {
        Ace.IMessageDriver messageDriver = weakReference.Target as Ace.IMessageDriver;
        if (messageDriver == null)
        {
            // Checked again inside the lock so concurrent callers load a driver only once per
            // reference.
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
            // The path is resolved relative to this assembly's own folder, not the working
            // directory.
            messageDriver = Ace.Messages.MessageDriverLoader.LoadDriver(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(new Uri(typeof(MessageFactoryProvider).Assembly.EscapedCodeBase).LocalPath), assembly), false);
        }
        catch (Exception ex)
        {
            throw new System.IO.FileLoadException("Exception trying to load '{0}'", ex);
        }

        // A loaded driver reporting a different protocol type is rejected rather than cached.
        if (messageDriver.ProtocolType != connectionType)
        {
            throw new System.IO.FileLoadException(@"Mismatch protocol type being loaded.");
        }

        return messageDriver;
    }
}
