/*
 * Detects a message format from the first 16 bytes of a stream by asking a primary factory, then a
 * fallback factory, for a match score; the first non-negative score is the total prefix length,
 * which is read in full and handed to that factory to build the driver. The path overload caches
 * one driver per resolved path as a weak reference, so a driver nobody holds can be collected and
 * is then reloaded. A lock on the dictionary guards lookup and insertion, and a lock on each entry
 * serializes loading of one path. A failed load removes its entry and rethrows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Ace.Messages
{
    public static class MessageDriverLoader
    {
        /// <summary>
        /// Keys are resolved paths compared without case, so "A.DAT" and "a.dat" share one entry;
        /// values hold drivers weakly.
        /// </summary>
        private static readonly IDictionary<string, WeakReference> cachedDrivers = new Dictionary<string, WeakReference>((IEqualityComparer<string>)StringComparer.OrdinalIgnoreCase);

        public static IMessageDriver LoadDriver(Stream inputStream)
        {
            byte[] buf1 = new byte[16];
            // A stream with fewer than 16 bytes left fails here before any factory is consulted.
            if (!FrameIO.ReadExactly(inputStream, buf1, 0, 16))
                throw new ArgumentException(ErrorMessages2.HeaderReadFailed());
            IMessageDriver driver;
            // A negative score reads nothing more from the stream, so the fallback factory sees
            // the same position after the header.
            if (MessageDriverLoader.TryLoadDriver(buf1, inputStream, (MessageDriverBase.IDriverFactory)default(MetadataReader.PrimaryDriverFactory), out driver))
                return driver;
            if (MessageDriverLoader.TryLoadDriver(buf1, inputStream, (MessageDriverBase.IDriverFactory)default(TableProtocolDriver.FallbackDriverFactory), out driver))
                return driver;
            throw new ArgumentException(ErrorMessages2.UnsupportedFormat());
        }

        public static IMessageDriver LoadDriver(string path, bool reload)
        {
            // A bare name such as "msg.dat" equals its own file name and is looked up beside this
            // assembly; "data\msg.dat" is resolved against the current directory instead.
            path = StringComparer.OrdinalIgnoreCase.Equals(path, Path.GetFileName(path)) ? Path.Combine(Path.GetDirectoryName(typeof(MessageDriverLoader).Assembly.Location), path) : Path.GetFullPath(path);
            IMessageDriver driver = (IMessageDriver)null;
            WeakReference wr1 = (WeakReference)null;
            IDictionary<string, WeakReference> cachedDrivers1 = MessageDriverLoader.cachedDrivers;
            bool lockTaken = false;
            try
            {
                Monitor.Enter((object)cachedDrivers1, ref lockTaken);
                // A new entry starts with a null target, so the load branch below always runs for
                // it.
                if (!MessageDriverLoader.cachedDrivers.TryGetValue(path, out wr1))
                    MessageDriverLoader.cachedDrivers.Add(path, wr1 = new WeakReference((object)null));
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit((object)cachedDrivers1);
            }
            if (reload || (driver = wr1.Target as IMessageDriver) == null)
            {
                WeakReference weakReference = wr1;
                lockTaken = false;
                try
                {
                    Monitor.Enter((object)weakReference, ref lockTaken);
                    // Checked again under the entry lock because another thread may have loaded
                    // the driver while this one waited.
                    if (reload || (driver = wr1.Target as IMessageDriver) == null)
                    {
                        try
                        {
                            using (Stream inputStream = (Stream)new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                            {
                                driver = MessageDriverLoader.LoadDriver(inputStream);
                                // The cache keeps only a weak reference; the returned driver stays
                                // alive only while the caller holds it.
                                wr1.Target = (object)driver;
                            }
                        }
                        catch (Exception)
                        {
                            IDictionary<string, WeakReference> obj = MessageDriverLoader.cachedDrivers;
                            bool lockTaken2 = false;
                            try
                            {
                                Monitor.Enter((object)obj, ref lockTaken2);
                                // Dropping the entry makes the next call start with a fresh
                                // placeholder rather than reuse this one.
                                MessageDriverLoader.cachedDrivers.Remove(path);
                            }
                            finally
                            {
                                if (lockTaken2)
                                    Monitor.Exit((object)obj);
                            }
                            throw;
                        }
                    }
                }
                finally
                {
                    if (lockTaken)
                        Monitor.Exit((object)weakReference);
                }
            }
            return driver;
        }

        /// <summary>
        /// The factory's score is the total byte count it needs, header included, or negative for
        /// no match.
        /// </summary>
        private static bool TryLoadDriver(byte[] header, Stream stream, MessageDriverBase.IDriverFactory factory, out IMessageDriver driver)
        {
            int hash = factory.GetMatchScore(header);
            if (hash < 0)
            {
                driver = (IMessageDriver)null;
                return false;
            }
            // For a score of 64, the 16 header bytes are copied to the front and the remaining 48
            // are read from the stream.
            byte[] buf = new byte[hash];
            Buffer.BlockCopy((Array)header, 0, (Array)buf, 0, header.Length);
            if (!FrameIO.ReadExactly(stream, buf, header.Length, hash - header.Length))
                throw new ArgumentException(ErrorMessages2.BodyReadFailed());
            driver = factory.CreateDriver(buf);
            return true;
        }
    }
}
