/*
 * Builds outgoing frames and splits incoming nested tags. Each builder fills a fixed layout of
 * flag bits, a length spread over bit fields and an optional payload. It closes the layout with
 * two check bytes from Crc32.Compute over all but those last two bytes. ToMessageTagData then
 * prefixes the 0x5E trigger and escapes every inner 0x5E as 5E FF, the pairing FrameBuffer undoes
 * on receipt. SpliceExtMessage walks container tags 0x7D and 0x7F recursively and adds one message
 * per leaf to the caller's collection.
 */
using System.Collections.Generic;
using Ace;

internal static class FrameEncoder
{
    internal static byte[] EncodeHeader(
        int payloadLength, bool isExtended, bool isShutdown, bool isAck)
    {
        var data = new byte[4];

        // Flags map to the first byte: neither gives 0x04, acknowledge only 0x01, shutdown only
        // 0x02, both 0x03.
        if (!isAck && !isShutdown)
        {
            data[0] = 0x04;
        }
        else if (!isShutdown)
        {
            data[0] = 0x01;
        }
        else if (!isAck)
        {
            data[0] = 0x02;
        }
        else
        {
            data[0] = 0x03;
        }

        AddTagLength(data, payloadLength, isExtended);

        return ToMessageTagData(data);
    }

    internal static byte[] CreateMessageTagData(
        int payloadLength, bool isExtended, byte[] payload)
    {
        var data = new byte[payload.Length + 4];
        // The payload sits after the two header bytes; the length field comes from payloadLength,
        // not from the array.
        System.Buffer.BlockCopy(payload, 0, data, 2, payload.Length);
        AddTagLength(data, payloadLength, isExtended);

        return ToMessageTagData(data);
    }

    internal static byte[] CreateMessageTagDataEOT(
        int payloadLength, byte terminationStatus)
    {
        var data = new byte[6];
        data[0] |= 0x04;
        AddTagLength(data, payloadLength, terminationStatus);

        return ToMessageTagData(data);
    }

    internal static byte[] EncodeSpecialHeader(
        int payloadLength, byte activationStatus)
    {
        var data = new byte[6];
        data[0] |= 0x03;
        data[0] |= 0x10;
        AddTagLength(data, payloadLength, activationStatus);

        return ToMessageTagData(data);
    }

    internal static byte[] CreateReaderStateIndication(
        int payloadLength, byte status, byte[] payload)
    {
        var data = new byte[payload.Length + 6];
        System.Buffer.BlockCopy(payload, 0, data, 4, payload.Length);
        AddTagLength(data, payloadLength, status);

        return ToMessageTagData(data);
    }

    internal static void SpliceExtMessage(
        IMessageFactory factory, byte[] tagData, ICollection<IMessage> messages)
    {
        if (tagData.Length < 2)
        {
            messages.Add(SecureUtil.CreateMessage(factory, tagData));
            return;
        }

        var tagId = tagData[0];
        var tagDataLength = tagData[1];

        switch (tagId)
        {
            case 0x7D:
                // A 0x7D container shorter than four bytes, or with a zero record length, is
                // passed on whole; a declared length of 2 with zero record length yields no
                // message at all.
                if (tagData.Length < 4)
                {
                    break;
                }

                var subTagId = tagData[2];
                var subTagLength = tagData[3];
                if ((tagDataLength == 2) && (subTagLength == 0x00))
                {
                    return;
                }

                if (subTagLength == 0x00)
                {
                    break;
                }

                // conversion
                var subTagCount = System.Math.Min(tagDataLength - 2, tagData.Length - 4) / subTagLength;
                // The body is cut into equal records of subTagLength, each given the shared id and
                // length as its own header, and a trailing partial record is dropped; 7D 08 11 03
                // followed by six bytes gives two tags, each 11 03 plus three bytes.
                for (
                    var subTagIndex = 0;
                    subTagIndex < subTagCount;
                    subTagIndex++)
                {
                    var subTagStart = 4 + subTagIndex * subTagLength;

                    // new TLV tag single
                    var subTagData = new byte[subTagLength + 2];
                    subTagData[0] = subTagId;
                    subTagData[1] = subTagLength;
                    System.Buffer.BlockCopy(
                        tagData, subTagStart, subTagData, 2, subTagLength);

                    // recursively split the sub TLVs
                    SpliceExtMessage(factory, subTagData, messages);
                }
                return;

            case 0x7F:
                var offset = 2;
                var end = System.Math.Min(offset + tagDataLength, tagData.Length);
                // Each nested tag is id, length and value; the walk stops at the declared end or
                // when a nested tag would run past the array.
                while (offset + 1 < end)
                {
                    var nestedTagLength = tagData[offset + 1];
                    if (offset + nestedTagLength + 2 > tagData.Length)
                    {
                        break;
                    }

                    var nestedTagData = new byte[nestedTagLength + 2];
                    System.Buffer.BlockCopy(tagData, offset, nestedTagData, 0, nestedTagData.Length);

                    // recursively split the sub TLVs
                    SpliceExtMessage(factory, nestedTagData, messages);
                    offset += nestedTagData.Length;
                }
                return;
        }

        messages.Add(SecureUtil.CreateMessage(factory, tagData));
    }

    private static byte[] ToMessageTagData(byte[] data)
    {
        var triggerCount = 0;
        foreach (var value in data)
        {
            if (value == 0x5E)
            {
                triggerCount++;
            }
        }

        // Each escaped trigger needs one extra byte, so counting first gives the exact size; for
        // data 5E 10 the result is 5E 5E FF 10.
        var result = new byte[1 + triggerCount + data.Length];
        result[0] = 0x5E;

        var position = 1;
        for (var index = 0; index < data.Length; index++)
        {
            var value = data[index];
            result[position++] = value;
            if (value == 0x5E)
            {
                result[position++] = 0xFF;
            }
        }

        return result;
    }

    private static void AddTagLength(byte[] tagData, int tagLength, bool isExtended)
    {
        if (isExtended)
        {
            tagData[0] |= 0x10;
        }

        tagData[0] |= 0x20;

        // The two low bits of the length go into bits 6 and 7 of the first byte and the rest into
        // the second; for length 5 that is 0x40 and 0x01.
        tagData[0] |= unchecked((byte)(tagLength << 6));
        tagData[1] = unchecked((byte)(tagLength >> 2));

        var checkNumber = Crc32.Compute(0xA001,
            tagData, 0, tagData.Length - 2);

        // The check value is stored low byte first in the last two bytes.
        tagData[tagData.Length - 2] = unchecked((byte)checkNumber);
        tagData[tagData.Length - 1] = unchecked((byte)(checkNumber >> 8));
    }

    private static void AddTagLength(byte[] tagData, int tagLength, byte terminationStatus)
    {
        tagData[0] |= 0x20;

        tagData[0] |= unchecked((byte)(tagLength << 6));
        // This variant sets the top bit of the second byte, stores the length shifted by nine in
        // the third and the status in the fourth.
        tagData[1] = unchecked((byte)((tagLength >> 2) | 0x80));
        tagData[2] = unchecked((byte)(tagLength >> 9));
        tagData[3] = terminationStatus;

        var checkNumber = Crc32.Compute(0xA001,
            tagData, 0, tagData.Length - 2);

        tagData[tagData.Length - 2] = unchecked((byte)checkNumber);
        tagData[tagData.Length - 1] = unchecked((byte)(checkNumber >> 8));
    }
}
