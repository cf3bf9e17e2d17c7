// Joined from EvteTix 014 (ProgressReporter.cs: its MessageFactoryProvider, as joined into IXRIREL 047)
// in the form ZENBEZA's IMessageFactoryProvider asks for (RegisterPanelConnection's first service): the
// message, notify and status factories of the family's message driver. ZENBEZA's code names no driver
// file, so its name is patterned on EvteTix's (EvteTix\EvteTix.Panel.Connection.dll); no protocol type is
// named either, so the loaded driver is taken as it is.
using System;
using System.IO;
using Ace;

namespace ZENBEZA.Panel.Connection
{
    internal sealed class MessageFactoryProvider : IMessageFactoryProvider
    {
        internal const string DriverFile = @"ZENBEZA\ZENBEZA.Panel.Connection.dll";

        /// <summary>
        /// A weak reference lets an unused driver be collected and reloaded on the next request.
        /// </summary>
        private static readonly WeakReference DriverReference = new WeakReference(null);

        IMessageFactory IMessageFactoryProvider.GetMessageFactory() => GetDriver().CreateFactory();

        IMessageFactory IMessageFactoryProvider.GetNotifyFactory() => GetDriver().CreateFactory();

        IMessageFactory IMessageFactoryProvider.GetStatusFactory() => GetDriver().CreateFactory();

        private static IMessageDriver GetDriver()
        {
            IMessageDriver messageDriver = DriverReference.Target as IMessageDriver;
            if (messageDriver == null)
            {
                // Checked again inside the lock so concurrent callers load the driver only once.
                lock (DriverReference)
                {
                    messageDriver = DriverReference.Target as IMessageDriver;
                    if (messageDriver == null)
                        DriverReference.Target = messageDriver = LoadDriver();
                }
            }
            return messageDriver;
        }

        private static IMessageDriver LoadDriver()
        {
            try
            {
                // The path is resolved relative to this assembly's own folder, not the working directory.
                return Ace.Messages.MessageDriverLoader.LoadDriver(Path.Combine(Path.GetDirectoryName(new Uri(typeof(MessageFactoryProvider).Assembly.EscapedCodeBase).LocalPath), DriverFile), false);
            }
            catch (Exception ex)
            {
                throw new FileLoadException("Exception trying to load '{0}'", ex);
            }
        }
    }
}
