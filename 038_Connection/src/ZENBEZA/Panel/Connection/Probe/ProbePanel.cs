/*
 * Builds and reads panel probe messages. The Begin/End pairs wrap InitializeOperation and
 * FinalizeOperation in the asynchronous Begin/End pattern, resolving the message factory provider
 * and a failure log from the service provider, and each End call must receive the result of its
 * own Begin. The internal readers turn probe, time-zone and version replies into discovery data,
 * time-zone info and text, checking the reply type first where needed. The Create methods build
 * outgoing probe, status and ack messages from the main message factory.
 */
using System;
using UdPluginApi.Utilities;
using ZalvaRel.IoC;
using Ace;
using ZENBEZA.Utilities;
using System.Text;
using ZENBEZA.Config;
using System.Net.NetworkInformation;

namespace ZENBEZA.Panel.Connection.Probe
{
    public static class ProbePanel
    {
        /// <summary>
        /// Returns the operation object itself as the IAsyncResult; InitializeEnd later casts it
        /// back to read the result.
        /// </summary>
        public static IAsyncResult InitializeBegin(ICommunicationChannel channel, IServiceProvider serviceProvider, int timeout, int retries, AsyncCallback callback, object state)
        {
            return new InitializeOperation(channel, serviceProvider.Resolve<IMessageFactoryProvider>(), timeout, retries, callback, state);
        }

        public static byte[] InitializeEnd(IAsyncResult ar)
        {
            // Precondition: ar must come from InitializeBegin; any other IAsyncResult makes the
            // as-cast yield null, and the GetResult call then throws NullReferenceException.
            return (ar as InitializeOperation).GetResult();
        }

        public static IAsyncResult FinalizeBegin(byte[] probeData, ICommunicationChannel channel, IServiceProvider serviceProvider, int timeout, int retries, AsyncCallback callback, object state)
        {
            // Finalizing also resolves a failure log and takes a byte array, the same type that
            // InitializeEnd returns.
            return new FinalizeOperation(probeData, channel, serviceProvider.Resolve<IUdFailureLog>(), serviceProvider.Resolve<IMessageFactoryProvider>(), timeout, retries, callback, state);
        }

        public static DeviceDiscoveryData FinalizeEnd(IAsyncResult ar)
        {
            return (ar as FinalizeOperation).GetResult();
        }

        internal static String ReadDeviceName(IMessage probeMessageIn)
        {
            // Throws ArgumentException before reading if the message isn't a probe reply.
            EnsureProbeCall(probeMessageIn);

            return (string)probeMessageIn.GetProperty(StringResolver.Lookup(1061095873), 0, typeof(string));
        }

        internal static void WriteProbeProperties(IMessageFactory probeMessageOut, IMessage probeMessageIn)
        {
            probeMessageOut.SetProperty(StringResolver.Lookup(1061111256), 0, probeMessageIn.GetProperty(StringResolver.Lookup(1061095873), 0, null));
            // The version string is parsed into a PanelVersion, and only its Protocol, cast to
            // int, is written.
            probeMessageOut.SetProperty(StringResolver.Lookup(1061095971), 0, (int)new PanelVersion((string)probeMessageIn.GetProperty(StringResolver.Lookup(1061095956), 0, typeof(string))).Protocol);
            probeMessageOut.SetProperty(StringResolver.Lookup(1061096050), 0, probeMessageIn.GetProperty(StringResolver.Lookup(1061096050), 0, null));
            // These two flags are written as ints, 1 for true and 0 for false.
            probeMessageOut.SetProperty(StringResolver.Lookup(1061096034), 0, (bool)probeMessageIn.GetProperty(StringResolver.Lookup(1061096027), 0, typeof(bool)) ? 1 : 0);
            probeMessageOut.SetProperty(StringResolver.Lookup(1061036250), 0, (bool)probeMessageIn.GetProperty(StringResolver.Lookup(1061096114), 0, typeof(bool)) ? 1 : 0);
            // This flag is written only when true, so a false reply leaves that outgoing property
            // as it was instead of writing false.
            if ((bool)probeMessageIn.GetProperty(StringResolver.Lookup(1061096099), 0, typeof(bool)))
                probeMessageOut.SetProperty(StringResolver.Lookup(1061096080), 0, (bool)probeMessageIn.GetProperty(StringResolver.Lookup(1061096099), 0, typeof(bool)));
        }

        internal static DeviceDiscoveryData ReadDiscoveryData(IMessage probeMessageIn)
        {
            EnsureProbeCall(probeMessageIn);

            // set encoding before pulling the value or will fail to parse string
            IMessageFactory factory = probeMessageIn.Factory;
            int multiByteCodePage = (int)probeMessageIn.GetProperty(StringResolver.Lookup(1061124055), 0, typeof(int));
            // SelectEncoding maps the code page to an encoding name; a null name falls back to
            // ASCII, and the chosen encoding stays on the message's factory after this call.
            string encName = DeviceDiscoveryData.SelectEncoding(multiByteCodePage);
            factory.Encoding = encName != null ? Encoding.GetEncoding(encName) : Encoding.ASCII;

            string systemIdentifier = (string)probeMessageIn.GetProperty(StringResolver.Lookup(1061095873), 0, typeof(string));
            PanelVersion version = new PanelVersion((string)probeMessageIn.GetProperty(StringResolver.Lookup(1061095956), 0, typeof(string)));
            string ipAddress = (string)probeMessageIn.GetProperty(StringResolver.Lookup(1061096069), 0, typeof(string));
            string subnetMask = (string)probeMessageIn.GetProperty(StringResolver.Lookup(1061096166), 0, typeof(string));
            // Port is unboxed as a nullable int and passed on as such, while modem and the flags
            // below use plain casts, which throw if their property comes back null.
            int? port = (int?)probeMessageIn.GetProperty(StringResolver.Lookup(1061096050), 0, typeof(int));
            int modem = (int)probeMessageIn.GetProperty(StringResolver.Lookup(1061096148), 0, typeof(int));
            PhysicalAddress mac = PhysicalAddress.None;
            byte[] bytes = (byte[])probeMessageIn.GetProperty(StringResolver.Lookup(1061096138), 0, typeof(byte[]));
            // zero is the same as none
            if (Array.Exists(bytes, (b) => { return b != 0; }))
                mac = new PhysicalAddress(bytes);
            bool dailyScheduled = (bool)probeMessageIn.GetProperty(StringResolver.Lookup(1061096027), 0, typeof(bool));
            bool extendedMode = (bool)probeMessageIn.GetProperty(StringResolver.Lookup(1061096114), 0, typeof(bool));
            bool osdpSupport = (bool)probeMessageIn.GetProperty(StringResolver.Lookup(1061096099), 0, typeof(bool));
            bool holidayScheduled = (bool)probeMessageIn.GetProperty(StringResolver.Lookup(1061096228), 0, typeof(bool));
            // A missing zone count becomes 0 through GetValueOrDefault.
            int zoneCount = ((int?)probeMessageIn.GetProperty(StringResolver.Lookup(1061096211), 0, typeof(int))).GetValueOrDefault();

            DeviceDiscoveryData ret = new DeviceDiscoveryData(systemIdentifier, version, ipAddress, multiByteCodePage, subnetMask, port, modem, mac, zoneCount);
            // Daily wins over holiday: both flags true gives Daily, holiday alone gives Holiday,
            // and neither gives None.
            ret.SetZoneScheme(dailyScheduled ? ZoneScheme.Daily : (holidayScheduled ? ZoneScheme.Holiday : ZoneScheme.None));
            ret.SetExtendedMode(extendedMode);
            // OSDP support is kept only for identifiers that start with the resolved prefix; every
            // other identifier reports false, whatever the reply says.
            ret.SetOsdpSupport(systemIdentifier.StartsWith(StringResolver.Lookup(1061028450)) ? osdpSupport : false);

            return ret;
        }

        internal static AtsTimeZoneInfo ReadTimeZoneInfo(IMessage timeZoneMessageIn)
        {
            // No message-type check is made here; the five ints go to AtsTimeZoneInfo in the order
            // they are read.
            int rawOffset = (int)timeZoneMessageIn.GetProperty(StringResolver.Lookup(1061096195), 0, typeof(int));
            int daylightOffsetAdd = (int)timeZoneMessageIn.GetProperty(StringResolver.Lookup(1061096317), 0, typeof(int));
            int daylightOffsetSub = (int)timeZoneMessageIn.GetProperty(StringResolver.Lookup(1061096297), 0, typeof(int));
            int daylightOffsetStart = (int)timeZoneMessageIn.GetProperty(StringResolver.Lookup(1061096260), 0, typeof(int));
            int daylightOffsetEnd = (int)timeZoneMessageIn.GetProperty(StringResolver.Lookup(1061096368), 0, typeof(int));

            return new AtsTimeZoneInfo(rawOffset, daylightOffsetAdd, daylightOffsetSub, daylightOffsetStart, daylightOffsetEnd);
        }

        internal static String ReadOptionalText(IMessage timeZoneMessageIn)
        {
            // Returns null for a missing message, missing Info or any non-time-zone reply, and an
            // empty string when the reply lacks the text, so callers can tell the two cases apart.
            if (timeZoneMessageIn == null || timeZoneMessageIn.Info == null || !MessageIdList.TimeZoneReplyMessage.Equals(timeZoneMessageIn.Info.Id))
                return null;
            return (string)timeZoneMessageIn.GetProperty(ProbePropertyNames.UserName, 0, typeof(string)) ?? String.Empty;
        }

        internal static String ReadRequiredText(IMessage versionMessageIn)
        {
            // A missing message or Info returns null, but a message of the wrong type throws
            // ArgumentException, unlike ReadOptionalText, which returns null for it.
            if (versionMessageIn == null || versionMessageIn.Info == null)
                return null;

            if (!MessageIdList.VersionReplyMessage.Equals(versionMessageIn.Info.Id))
                throw new ArgumentException(CultureResources.GetString("ArgumentException_WrongMessageType"));

            return (string)versionMessageIn.GetProperty(ProbePropertyNames.FirmwareVersion, 0, typeof(string)) ?? String.Empty;
        }

        // for low level network probe

        internal static IMessage CreateProbeMessage(IMessageFactoryProvider factory)
        {
            // Each Create method builds a new message from the main message factory, and they
            // differ only in the message name looked up.
            return factory.GetMessageFactory().CreateMessage(StringResolver.Lookup(1061048638));
        }
        internal static IMessage CreateStatusMessage(IMessageFactoryProvider factory)
        {
            return factory.GetMessageFactory().CreateMessage(StringResolver.Lookup(1061096419));
        }
        internal static IMessage CreateAckMessage(IMessageFactoryProvider factory)
        {
            return factory.GetMessageFactory().CreateMessage(StringResolver.Lookup(1061096414));
        }

        static void EnsureProbeCall(IMessage probeMessageIn)
        {
            // Shared guard for the probe readers; the exception text comes from localized
            // resources.
            if (!MessageIdList.ProbeReplyMessage.Equals(probeMessageIn.Info.Id))
                throw new ArgumentException(CultureResources.GetString("ArgumentException_WrongMessageType"));
        }
        internal static int CalculateTimeout(int retryCount, int curTry)
        {
            // The timeout shrinks by 13 per try: with retryCount 3, curTry 0 gives 542, curTry 1
            // gives 529 and curTry 3 gives 503, since the added curTry partly offsets the drop of
            // 14 per try.
            return 500 + 14 * (retryCount - curTry) + curTry;
        }
    }
}
