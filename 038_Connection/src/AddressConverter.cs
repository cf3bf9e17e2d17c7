// Joined from BraleNix 006 (HexConvert.cs, which nothing of BraleNix's build calls) into ZENBEZA under the names
// its ZENBEZA callers give it (DeviceCommand, PanelSyncOperation2, PanelPollingSession): ConvertToInt/ConvertToAddress
// (IPAddressToInt/IntToIPAddress), ConvertToBytes/ConvertToGuid (HexToBytes/BytesToHex), Format (GetMessageBytesText)
// and Describe (DescribeMessageProperties).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Net;
using Ace;

/// <summary>
/// Conversion and hex formatter methods
/// </summary>
static class AddressConverter
{
    #region hex <=> byte[] conversion methods

    /// <summary>
    /// Converts a hex string - "1A2F" - to a byte array - {0x1A, 0x2F}
    /// Will return null if source is null
    /// </summary>
    internal static byte[] ConvertToBytes(string source)
    {
        if (source == null)
        {
            return null;
        }
        // An odd length silently drops the last character, so "1A2" gives {0x1A}. A non-hex pair
        // throws FormatException from byte.Parse.
        int numberChars = source.Length / 2;
        byte[] ret = new byte[numberChars];
        for (int i = 0; i < numberChars; ++i)
        {
            ret[i] = byte.Parse(source.Substring(i * 2, 2), NumberStyles.AllowHexSpecifier);
        }
        return ret;
    }

    /// <summary>
    /// Converts a byte array - {0x1A, Ox2F} - to a hex string - "1A2F"
    /// Will return null if source is null
    /// </summary>
    internal static string ConvertToGuid(byte[] source)
    {
        if (source == null)
        {
            return null;
        }
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < source.Length; ++i)
        {
            // Uppercase, two digits per byte with no separator, so the output round-trips through
            // ConvertToBytes.
            sb.AppendFormat("{0:X2}", source[i]);
        }
        return sb.ToString();
    }
    #endregion

    #region integer <=> address converter methods

    /// <summary>
    /// Converts a 32bit integer address into an IPv4 address.
    /// Uses Little Endian byte order.
    /// </summary>
    internal static IPAddress ConvertToAddress(Int32 address)
    {
        // The lowest byte of the integer becomes the first octet. For example 0x0100007F gives
        // 127.0.0.1.
        byte[] bytes = new byte[4];
        bytes[0] = (Byte)address;
        bytes[1] = (Byte)(address >> 8);
        bytes[2] = (Byte)(address >> 16);
        bytes[3] = (Byte)(address >> 24);
        return new IPAddress(bytes);
    }

    /// <summary>
    /// Convert an IPv4 address into a 32bit integer address
    /// Uses Little Endian byte order.
    /// Might throw ArgumentNullException
    /// </summary>
    internal static Int32 ConvertToInt(IPAddress ip)
    {
        // This is the inverse of ConvertToAddress. An IPv6 address also passes, but only its first
        // four bytes are used.
        byte[] address = ip.GetAddressBytes();
        return (address[0] | (address[1] << 8) | (address[2] << 16) | (address[3] << 24));
    }
    #endregion

    /// <summary>
    /// Calculates a progress value in range 0-100 based on part and of
    /// Example; part=1 and of=3 returns 33
    /// </summary>
    internal static Int32 PercentOf(Int32 part, Int32 of)
    {
        // Values above 100 are clamped, but negatives are not. A zero 'of' throws
        // DivideByZeroException. part * 100 overflows once part passes about 21 million.
        return Math.Min(100, (part * 100) / of);
    }

    /// <summary>
    /// Returns the serialized size in bytes. Any failure during storing gives 0 rather than an
    /// exception.
    /// </summary>
    internal static int MeasureMessageSize(IMessage message)
    {
        try
        {
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                message.Factory.StoreMessage(ms, message);
                return ms.ToArray().Length;
            }
        }
        catch (Exception)
        {
            return 0;
        }
    }

    /// <summary>
    /// Returns the message payload as space-separated hex, for example "0A 1B". On failure it
    /// returns the raw data carried by the exception, or the exception message.
    /// </summary>
    internal static string Format(IMessage message)
    {
        try
        {
            byte[] messageData;
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                message.Factory.StoreMessage(ms, message);
                messageData = ms.ToArray();
            }
            int messageStart = 0;
            int messageSize = messageData.Length;
            StringBuilder value = new StringBuilder();
            // The first two bytes select the header layout. With 0xACE1 the length is in bytes 2
            // to 3 and the payload starts at 4. With 0xACE2 the length is in bytes 6 to 7 and the
            // payload starts at 8. Any other header dumps the whole buffer prefixed with '~'.
            switch ((((int)messageData[0]) << 8) + (int)messageData[1])
            {
                case 0xACE1:
                    // This is a big-endian 16-bit length. For example, bytes 0x01 0x02 give 258.
                    messageSize = ((int)messageData[2]) * 256 + ((int)messageData[3]);
                    messageStart = 4;
                    break;
                case 0xACE2:
                    messageStart = 6;
                    messageSize = ((int)messageData[6]) * 256 + ((int)messageData[7]);
                    messageStart = 8;
                    break;
                default:
                    value.Append('~');
                    break;
            }
            // A declared length larger than the buffer throws IndexOutOfRangeException. That
            // exception is not an ArgumentException, so the generic handler below returns only its
            // message.
            for (int i = 0; i < messageSize; ++i)
            {
                if (i > 0)
                {
                    value.Append(' ');
                }
                value.Append(((int)messageData[messageStart++]).ToString("X2", CultureInfo.InvariantCulture));
            }
            return value.ToString().TrimEnd();
        }
        catch (ArgumentException declinedCommandException)
        {
            // The ArgumentException path prefers the raw bytes attached under
            // ExceptionData.RawData. They are formatted as "0A 1B" to match the normal output.
            if (declinedCommandException.Data.Contains(ExceptionData.RawData))
            {
                byte[] data = declinedCommandException.Data[ExceptionData.RawData] as byte[];
                if (data != null)
                {
                    return BitConverter.ToString(data).Replace('-', ' ');
                }
            }
            return declinedCommandException.Message;
        }
        catch (Exception unexpectedException)
        {
            return unexpectedException.Message;
        }
    }

    /// <summary>
    /// Builds a line-per-value text dump of every property. Errors reading a single value are
    /// written inline so that one bad property does not stop the rest.
    /// </summary>
    internal static object Describe(IMessage message)
    {
        StringBuilder sb = new StringBuilder();
        try
        {
            // Reading Valid can itself throw, so the state line falls back to the exception
            // message.
            sb.AppendFormat("# Response state: {0}\r\n", message.Valid);
        }
        catch (Exception e)
        {
            sb.AppendFormat("# Response state: {0}\r\n", e.Message);
        }
        foreach (IPropertyInfo pi in message.Info.Properties)
        {
            string attribMulticast = message.Info.Properties[pi.Id].Attributes[PropertyAttributes.Multicast];
            int valueFirst;
            int valueLast;
            // Non-multicast properties have the single index 0. CALLER_ALL properties run from 1
            // to message.Count. Any other multicast kind is listed by name only and its values are
            // skipped.
            switch (attribMulticast)
            {
                case PropertyMulticast.CALLER_NONE:
                    valueFirst = 0;
                    valueLast = 0;
                    break;
                case PropertyMulticast.CALLER_ALL:
                    valueFirst = 1;
                    valueLast = message.Count;
                    break;
                default:
                    sb.AppendFormat("{0}::{1}\r\n", pi.Id, attribMulticast);
                    continue;
            }
            for (int i = valueFirst; i <= valueLast; ++i)
            {
                string attribType = message.Info.Properties[pi.Id].Attributes[PropertyAttributes.Type];
                PropertyStatus status = message.GetPropertyStatus(pi.Id, i);
                sb.AppendFormat("  {0}.{1} <{2}>{3} = ",
                    attribType,
                    pi.Id,
                    status,
                    (valueFirst == 0 && i == 0) ? String.Empty : String.Format("_{0:00}", i)
                    );
                string value = null;
                if (status == PropertyStatus.NonExisting)
                {
                    value = String.Empty;
                }
                else
                {
                    try
                    {
                        switch (attribType)
                        {
                            case PropertyTypes.ENUM:
                            case PropertyTypes.BYTE:
                                value = message.GetProperty(pi.Id, i, null).ToString();
                                break;
                            case PropertyTypes.INTEGER:
                                {
                                    long? ivalue = (long?)message.GetProperty(pi.Id, i, typeof(long));
                                    value = null;
                                    if (ivalue != null)
                                        value = ivalue.ToString();
                                    // When the numeric and string forms differ, both are shown, as
                                    // "decimal (0xstring)". Equal forms show just once.
                                    string svalue = (string)message.GetProperty(pi.Id, i, typeof(string));
                                    if (svalue != value)
                                        value = String.Format("{0} (0x{1})",
                                            value ?? "",
                                            svalue ?? ""
                                            );
                                }
                                break;
                            case PropertyTypes.HEX:
                                value = ToQuotedLiteral((string)message.GetProperty(pi.Id, i, typeof(string)));
                                break;
                            case PropertyTypes.DATETIME:
                                DateTime? dt = (DateTime?)message.GetProperty(pi.Id, i, typeof(DateTime));
                                value = null;
                                if (dt == null)
                                    break;
                                value = dt.ToString();
                                break;
                            default:
                                value = (string)message.GetProperty(pi.Id, i, typeof(string));
                                break;
                        }
                    }
                    catch (InvalidOperationException ioe)
                    {
                        // Kept separate from the general case so that only the message, not the
                        // full exception text with stack, is shown for this type.
                        value = String.Format("(invalid: {0})", ioe.Message);
                    }
                    catch (Exception e)
                    {
                        value = String.Format("(invalid: {0})", e);
                    }
                }
                sb.Append(value ?? String.Empty);
                sb.Append("\r\n");
            }
        }
        return sb.ToString().TrimEnd();
    }


    /// <summary>
    /// Formats a .NET string literal
    /// </summary>
    internal static string ToQuotedLiteral(string value)
    {
        // Null stays null; the output is not the empty literal.
        if (value == null)
            return null;
        StringBuilder sb = new StringBuilder();
        sb.Append('\"');
        foreach (char c in value)
        {
            switch (c)
            {
                case '\"':
                case '\\':
                    sb.Append('\\');
                    sb.Append(c);
                    break;
                case '\0':
                    sb.Append(@"\0");
                    break;
                case '\t':
                    sb.Append(@"\t");
                    break;
                case '\n':
                    sb.Append(@"\n");
                    break;
                case '\r':
                    sb.Append(@"\r");
                    break;
                case '\a':
                    sb.Append(@"\a");
                    break;
                default:
                    // Control characters and characters above 0xFF are written as a four-digit \x
                    // escape. For example, U+2022 becomes \x2022.
                    if ((c < ' ') || (c > 0xFF))
                        sb.AppendFormat(@"\x{0:X4}", (int)c);
                    else sb.Append(c);
                    break;
            }
        }
        sb.Append('\"');
        return sb.ToString();
    }

    /// <summary>
    /// Formats a BitArray ad hex
    /// </summary>
    internal static string BitArrayToHex(System.Collections.BitArray bits)
    {
        if (bits == null)
            return null;
        // Rounds up to whole bytes, so 9 bits need 2 bytes. The output looks like "01-FF".
        byte[] data = new byte[(bits.Length + 7) / 8];
        bits.CopyTo(data, 0);
        return BitConverter.ToString(data);
    }
}

/// <summary>
/// The names of a property's attributes Describe reads (Ace's attribute names, in no part of the
/// tree): each is its own name.
/// </summary>
internal static class PropertyAttributes
{
    internal const string Multicast = "Multicast";
    internal const string Type = "Type";
}

/// <summary>
/// How a property repeats in a message (the Multicast attribute): once, or once per entry.
/// </summary>
internal static class PropertyMulticast
{
    internal const string CALLER_NONE = "CALLER_NONE";
    internal const string CALLER_ALL = "CALLER_ALL";
}

/// <summary>
/// The property types Describe formats by (the Type attribute).
/// </summary>
internal static class PropertyTypes
{
    internal const string ENUM = "ENUM";
    internal const string BYTE = "BYTE";
    internal const string INTEGER = "INTEGER";
    internal const string HEX = "HEX";
    internal const string DATETIME = "DATETIME";
}

/// <summary>
/// The key under which a declined command's exception carries the raw bytes of the reply
/// (AddressConverter.Format).
/// </summary>
internal static class ExceptionData
{
    internal const string RawData = "RawData";
}
