/*
 * Turns an IMessage into readable text for diagnostics. ShowInvalidMessage lists every property
 * with its status and value, DescribeInvalid lists only properties whose status is neither Valid
 * nor NotAvail, and DumpHex serialises the message through its factory and prints the payload
 * bytes. The first two walk properties the same way: each property's index attribute selects
 * either the single slot 0 or slots 1 through Count, and its type attribute picks how the value is
 * read. QuoteString escapes string values for display. Failures on a single property are written
 * into the text rather than thrown.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Ace;

namespace Classic.Panel.Connection
{
    public static class MsgDiagnostics
    {
        /// <summary>
        /// Builds a report of every property, with one entry per index slot; the declared return
        /// type is object, but the value returned is the builder's trimmed string.
        /// </summary>
        public static object ShowInvalidMessage(IMessage message)
        {
            string propData;
            int i;

            StringBuilder builder = new StringBuilder();
            builder.AppendFormat(StringResolver.ResolveString(-296956491), message.Valid);
            builder.AppendFormat(StringResolver.ResolveString(-296956522), message.Valid);

            foreach (IPropertyInfo propertyInfo in message.Info.Properties)
            {
                // The index attribute decides which slots exist. One resolved value means a single
                // unindexed slot 0, another means repeated slots 1..message.Count (no slots when
                // Count is 0), and any other value is reported and the property skipped.
                string indexName = message.Info.Properties[propertyInfo.Id].Attributes[StringResolver.ResolveString(-296956445)];
                int indexStart;
                int indexEnd;
                if (indexName == StringResolver.ResolveString(-296956466))
                {
                    indexStart = 0;
                    indexEnd = 0;
                }
                else if (indexName == StringResolver.ResolveString(-296956477))
                {
                    indexStart = 1;
                    indexEnd = message.Count;
                }
                else
                {
                    builder.AppendFormat(StringResolver.ResolveString(-296956459), propertyInfo.Id, indexName);
                    continue;
                }

                string msgType = message.Info.Properties[propertyInfo.Id].Attributes[StringResolver.ResolveString(-296947773)];
                for (i = indexStart; i <= indexEnd; i++)
                {
                    // Slot 0 gets an empty suffix, so only repeated slots show their number.
                    string index = i > 0 ? string.Format(StringResolver.ResolveString(-296956671), i) : string.Empty;
                    PropertyStatus state = message.GetPropertyStatus(propertyInfo.Id, i);
                    builder.AppendFormat(StringResolver.ResolveString(-296956651), msgType, propertyInfo.Id, state, index);

                    // Reset for each slot so a value from the previous slot is never printed
                    // again.
                    propData = null;
                    // NotAvail slots print an empty value without calling GetProperty at all.
                    if (state == PropertyStatus.NotAvail)
                    {
                        propData = string.Empty;
                    }
                    else
                    {
                        try
                        {
                            // These two types are read with a null target type and printed through
                            // ToString.
                            if (msgType == StringResolver.ResolveString(-296946799) || msgType == StringResolver.ResolveString(-296956595))
                            {
                                propData = message.GetProperty(propertyInfo.Id, i, null).ToString();
                            }
                            else if (msgType == StringResolver.ResolveString(-296947629))
                            {
                                // The integer branch reads the slot both as long and as string and
                                // prints both, with the resolved placeholder for a missing one,
                                // only when the two renderings differ. For example, long 5 with
                                // text "5" prints just 5, while a null long with text "abc" prints
                                // both.
                                long? num = (long?)message.GetProperty(propertyInfo.Id, i, typeof(long));
                                propData = null;
                                if (num.HasValue)
                                {
                                    propData = num.ToString();
                                }
                                string textValue = (string)message.GetProperty(propertyInfo.Id, i, typeof(string));
                                if (textValue != propData)
                                {
                                    propData = string.Format(StringResolver.ResolveString(-296956577), (propData ?? StringResolver.ResolveString(-296956756)), (textValue ?? StringResolver.ResolveString(-296956756)));
                                }
                            }
                            else if (msgType == StringResolver.ResolveString(-296947971))
                            {
                                // Values of this type are quoted and escaped; any other type is
                                // printed raw as a string.
                                propData = QuoteString((string)message.GetProperty(propertyInfo.Id, i, typeof(string)));
                            }
                            else
                            {
                                propData = (string)message.GetProperty(propertyInfo.Id, i, typeof(string));
                            }
                        }
                        catch (InvalidOperationException ex)
                        {
                            propData = string.Format(StringResolver.ResolveString(-296956765), ex.Message, propertyInfo.Id, index);
                        }
                        catch (Exception ex)
                        {
                            propData = string.Format(StringResolver.ResolveString(-296956765), ex, propertyInfo.Id, index);
                        }
                    }

                    // A null value prints as the resolved placeholder, followed by the resolved
                    // separator.
                    builder.Append(propData ?? StringResolver.ResolveString(-296956756));
                    builder.Append(StringResolver.ResolveString(-296956787));
                }
            }

            // TrimEnd removes trailing whitespace left after the last entry.
            return builder.ToString().TrimEnd();
        }

        /// <summary>
        /// Swaps ",\ and other non-printable with escape values.  For display purposes only.
        /// </summary>
        static internal string QuoteString(string data)
        {
            // Null passes through as null, not as an empty quoted pair.
            if (data == null)
            {
                return null;
            }

            StringBuilder builder = new StringBuilder();
            builder.Append('"');
            foreach (char c in data)
            {
                switch (c)
                {
                    // Backslash and quote get a backslash prefix so they cannot be confused with
                    // the surrounding quotes.
                    case '\\':
                    case '"':
                        builder.Append('\\');
                        builder.Append(c);
                        break;

                    // Common control characters get their own resolved escape text instead of the
                    // numeric form.
                    case '\0':
                        builder.Append(StringResolver.ResolveString(-296956798));
                        break;

                    case '\t':
                        builder.Append(StringResolver.ResolveString(-296956773));
                        break;

                    case '\n':
                        builder.Append(StringResolver.ResolveString(-296956784));
                        break;

                    case '\r':
                        builder.Append(StringResolver.ResolveString(-296956695));
                        break;

                    case '\a':
                        builder.Append(StringResolver.ResolveString(-296956674));
                        break;

                    default:
                        // Characters below space or above 0xFF are written through the resolved
                        // numeric format with their code, so U+0100 is escaped while U+00E9 is
                        // kept as is.
                        if (c < ' ' || c > '\xFF')
                        {
                            builder.AppendFormat(StringResolver.ResolveString(-296956681), (int)c);
                        }
                        else
                        {
                            builder.Append(c);
                        }
                        break;
                }
            }
            builder.Append('"');
            return builder.ToString();
        }

        /// <summary>
        /// Returns null for a valid message so callers can tell there is nothing to describe;
        /// otherwise lists the message id and each slot in an error state.
        /// </summary>
        static internal string DescribeInvalid(IMessage msg)
        {
            if (msg.Valid)
            {
                return null;
            }

            StringBuilder builder = new StringBuilder();
            builder.AppendFormat(StringResolver.ResolveString(-296956730), msg.Info.Id);
            // Reading Valid is guarded so that, if it throws, the exception message is printed in
            // its place.
            try
            {
                builder.AppendFormat(StringResolver.ResolveString(-296956717), msg.Valid);
            }
            catch (Exception e)
            {
                builder.AppendFormat(StringResolver.ResolveString(-296956717), e.Message);
            }

            // Properties are sorted by Id so the output order is stable; ShowInvalidMessage
            // instead follows the collection's own order.
            foreach (IPropertyInfo prop in msg.Info.Properties.OrderBy(p => p.Id))
            {
                string indexName = msg.Info.Properties[prop.Id].Attributes[StringResolver.ResolveString(-296956445)];
                int indexStart;
                int indexEnd;
                if (indexName == StringResolver.ResolveString(-296956466))
                {
                    indexStart = 0;
                    indexEnd = 0;
                }
                else if (indexName == StringResolver.ResolveString(-296956477))
                {
                    indexStart = 1;
                    indexEnd = msg.Count;
                }
                else
                {
                    builder.AppendFormat(StringResolver.ResolveString(-296956866), prop.Id, indexName);
                    continue;
                }

                for (int i = indexStart; i <= indexEnd; i++)
                {
                    PropertyStatus ps = msg.GetPropertyStatus(prop.Id, i);
                    // Only slots in an error state are reported; Valid and NotAvail slots are
                    // skipped.
                    if ((ps != PropertyStatus.Valid) && (ps != PropertyStatus.NotAvail))
                    {
                        // The type attribute maps to the target type passed to GetProperty: null
                        // for the two ToString types, long for the integer type, DateTime for one
                        // resolved type, and string for everything else.
                        Type propertyType;
                        string msgType = msg.Info.Properties[prop.Id].Attributes[StringResolver.ResolveString(-296947773)];
                        if (msgType == StringResolver.ResolveString(-296946799) || msgType == StringResolver.ResolveString(-296956595))
                        {
                            propertyType = null;
                        }
                        else if (msgType == StringResolver.ResolveString(-296947629))
                        {
                            propertyType = typeof(long);
                        }
                        else if (msgType == StringResolver.ResolveString(-296947971))
                        {
                            propertyType = typeof(string);
                        }
                        else if (msgType == StringResolver.ResolveString(-296956826))
                        {
                            propertyType = typeof(DateTime);
                        }
                        else
                        {
                            propertyType = typeof(string);
                        }

                        try
                        {
                            object propData = msg.GetProperty(prop.Id, i, propertyType);
                            // Values are quoted through QuoteString whatever their type, because
                            // ToString is applied first.
                            builder.AppendFormat(StringResolver.ResolveString(-296956810), prop.Id, i, (propData != null) ? QuoteString(propData.ToString()) : StringResolver.ResolveString(-296956756));
                        }
                        catch (Exception e)
                        {
                            // A failing read is reported with its exception message, and the walk
                            // continues with the next slot.
                            builder.AppendFormat(StringResolver.ResolveString(-296955996), prop.Id, i, e.Message);
                        }
                    }
                }
            }

            return builder.ToString().TrimEnd();
        }

        /// <summary>
        /// Serialises the message with its factory's StoreMessage and renders the bytes as
        /// space-separated text using the resolved byte format. Any exception, including one from
        /// serialisation, is returned as the result text instead of being thrown.
        /// </summary>
        static internal string DumpHex(IMessage msg)
        {
            try
            {
                using (MemoryStream memStream = new MemoryStream())
                {
                    msg.Factory.StoreMessage(memStream, msg);
                    byte[] msgData = memStream.ToArray();

                    int msgOfs = 0;
                    int msgLen = msgData.Length;

                    StringBuilder builder = new StringBuilder();

                    // The first two bytes form a big-endian marker. With 0xACE1, the length is
                    // read big-endian from bytes 2-3 and data starts at 4; with 0xACE2, the length
                    // comes from bytes 6-7 and data starts at 8. For example, 0xAC 0xE1 0x00 0x05
                    // prints the five bytes after the 4-byte header. Any other marker prefixes a
                    // '~' and dumps the whole buffer from offset 0.
                    switch ((msgData[0] << 8) | msgData[1])
                    {
                        case 0xACE1:
                            msgLen = (msgData[2] * 256) + msgData[3];
                            msgOfs = 4;
                            break;

                        case 0xACE2:
                            msgLen = (msgData[6] * 256) + msgData[7];
                            msgOfs = 8;
                            break;

                        default:
                            builder.Append('~');
                            break;
                    }

                    // If the header length exceeds the stored bytes, indexing runs past the array,
                    // and the resulting exception is caught and its message returned.
                    for (int i = 0; i < msgLen; i++)
                    {
                        if (i > 0)
                        {
                            builder.Append(' ');
                        }
                        builder.Append(msgData[msgOfs++].ToString(StringResolver.ResolveString(-296956027), CultureInfo.InvariantCulture));
                    }

                    return builder.ToString().TrimEnd();
                }
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
    }
}
