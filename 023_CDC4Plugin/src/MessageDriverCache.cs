/*
 * Loads the message driver from a file beside the plugin assembly when the lazy cache needs an
 * instance, and rejects any driver whose protocol type differs from the expected constant.
 */
using Ace;
using Ace.Messages;
using SYTELOR.Utilities.Cache;
using System;
using System.IO;

internal sealed class MessageDriverCache : LazyWeakReference<IMessageDriver>
{
    private const int ExpectedProtocolType = 1096045367;

    protected override IMessageDriver CreateInstance()
    {
        IMessageDriver driver;
        try
        {
            // The code base URI is turned into a local path so the driver file is found next to
            // the assembly.
            var directory = Path.GetDirectoryName(new Uri(typeof(MessageDriverCache).Assembly.EscapedCodeBase).LocalPath);
            using (var stream = File.OpenRead(Path.Combine(directory, ResourceStrings.GetString(-549370751))))
            {
                driver = MessageDriverLoader.LoadDriver(stream);
            }
        }
        catch (Exception ex)
        {
            // Any failure to open or parse the file is rethrown as a FileLoadException, keeping
            // the cause as the inner exception.
            throw new FileLoadException(ResourceStrings.GetString(-549370719), ex);
        }

        if (driver.ProtocolType != ExpectedProtocolType)
        {
            throw new FileLoadException(ResourceStrings.GetString(-549370046));
        }
        return driver;
    }
}
