// Joined from BraleNix 006 (ChangeDateTimeControl.cs) into ZENBEZA under the name ControlResolver
// gives it, on ZENBEZA's control base (ControlProxyBase: BraleNix's PanelControlBase) and hidden
// strings (StringResolver: BraleNix's StringTable).
using System;
using Ace;
using ZENBEZA.Utilities;

internal sealed class DateTimeHandlers : ControlProxyBase, IControlChangeDateTime, IControlGeneric, IPanelControl, IDisposable
{
    private DateTimeHandlers(PanelDeviceCache panel, int[] capabilities)
        : base(panel, capabilities, StringResolver.Lookup(-305076151))
    {
    }

    bool IControlChangeDateTime.SetTimeDate(DateTime dateTime)
    {
        IMessage message = GetResponseSynquiry(StringResolver.Lookup(-305076114));
        message.SetProperty(StringResolver.Lookup(-305081821), 0, ToPanelDateTime(dateTime));
        return CheckAckAccess(GetResponseSynquiry(message, true));
    }

    internal static IControlChangeDateTime Create(PanelDeviceCache panel, int[] capabilities)
    {
        return new DateTimeHandlers(panel, capabilities);
    }

    /// <summary>
    /// The date goes into the upper 32 bits as BCD year, month and day, and the time into the lower
    /// 32 bits as BCD hour, minute and second, leaving the low byte zero. For example, 2024-03-05
    /// 14:07:09 UTC becomes date 0x20240305 and time 0x14070900. The value is converted to UTC
    /// first.
    /// </summary>
    private static long ToPanelDateTime(DateTime dateTime)
    {
        dateTime = dateTime.ToUniversalTime();
        int date = ToBcd(dateTime.Year) << 16 | ToBcd(dateTime.Month) << 8 | ToBcd(dateTime.Day);
        int time = ToBcd(dateTime.Hour) << 24 | ToBcd(dateTime.Minute) << 16 | ToBcd(dateTime.Second) << 8;
        return (long)(uint)date << 32 | (uint)time;
    }

    /// <summary>
    /// This produces packed BCD with up to eight decimal digits, four bits each: 59 becomes 0x59.
    /// Higher digits are dropped, and negative input is not handled.
    /// </summary>
    private static int ToBcd(int value)
    {
        int result = 0;
        for (int digit = 0; digit < 8; digit++)
        {
            int remainder = value % 10;
            value /= 10;
            result |= remainder << digit * 4;
        }

        return result;
    }
}
