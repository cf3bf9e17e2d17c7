/*
 * Combines tag data from messages of one factory into a single data tag under a fixed header tag,
 * refusing growth beyond the driver's maximum data tag size. The constructor picks the header and
 * a validator from the prefix of the given header tag. Add validates each message and runs the
 * current step in _actionToPerform, which moves through three stages. The first tag is kept as is,
 * the second add packs header, first tag and new tag together, and later tags are appended. A
 * refused add returns false and leaves the state unchanged; ToMessage yields null until an add
 * succeeds.
 */
using System;
using Ace;
using Ace.Ats;

internal sealed class MessageBuilder : IMessageBuilder
{
    private readonly IMessageFactory _factory;
    private readonly int _maxDataTagSize;
    private readonly byte[] _headerTag;
    private AddStep _actionToPerform;
    private byte[] _dataTag;
    /// <summary>
    /// -1 means nothing added yet; 0 means the first add used tag id 0, which then forces 0 for
    /// every later add.
    /// </summary>
    private int _resultingTotalLength = -1;

    private readonly Predicate<byte[]> _tagDataValidator;

    internal MessageBuilder(IMessageFactory factory, byte[] headerTag)
    {
        _factory = factory;
        _maxDataTagSize = int.Parse(_factory.Driver.Attributes[AtsTag.ATTR_MAX_DATA_TAG_SIZE]);
        _actionToPerform = HeaderTagToDataTagAppend;

        if (FrameFactory.StartsWith(headerTag, FrameFactory.RESOURCE_AVAILABLE, FrameFactory.RESOURCE_AVAILABLE.Length))
        {
            _tagDataValidator = IsNotResourceAvailable;
            _headerTag = FrameFactory.RESOURCE_AVAILABLE;
        }
        else if (FrameFactory.StartsWith(
            headerTag, FrameFactory.TRANSACTION_ACTIVATION_REQUEST, FrameFactory.TRANSACTION_ACTIVATION_REQUEST.Length))
        {
            _tagDataValidator = IsSingleTag;
            _headerTag = FrameFactory.TRANSACTION_ACTIVATION_REQUEST;
        }
        else if (FrameFactory.StartsWith(headerTag,
            FrameFactory.TRANSACTION_CONFIRMATION_REQUEST, FrameFactory.TRANSACTION_CONFIRMATION_REQUEST.Length))
        {
            _tagDataValidator = IsSingleTag;
            _headerTag = FrameFactory.TRANSACTION_CONFIRMATION_REQUEST;
        }
        else
        {
            throw new ArgumentException(ExceptionMessages.InvalidArgument(), nameof(headerTag));
        }
    }

    bool IMessageBuilder.Add(IMessage message, int tagId)
    {
        if (message == null)
        {
            throw new ArgumentNullException(nameof(message));
        }

        if (!ReferenceEquals(_factory, message.Factory))
        {
            throw new ArgumentException(
                ExceptionMessages.InvalidMessage(), nameof(message));
        }

        var tagData = SecureUtil.GetTagData(message, FrameFactory.IsDataTagId);
#pragma warning disable CC0031
        if (_tagDataValidator(tagData) == false)
#pragma warning restore CC0031
        {
            throw new ArgumentException(ExceptionMessages.InvalidMessage(), nameof(message));
        }

        return _actionToPerform(tagId, tagData);
    }

    IMessage IMessageBuilder.ToMessage() =>
        (_dataTag != null)
            ? SecureUtil.CreateMessage(_factory, _dataTag)
            : null;

#pragma warning disable RCS1213, IDE0051
    private static bool IsNotResourceAvailable(byte[] tagData) =>
        (tagData[0] == 0xC0) && !FrameFactory.StartsWith(tagData, FrameFactory.RESOURCE_AVAILABLE, FrameFactory.RESOURCE_AVAILABLE.Length);

    /// <summary>
    /// &amp;&amp; binds tighter than ||: either an 0xA0 tag that does not start with the
    /// confirmation-request prefix, or an 0xF0 tag of exactly five bytes.
    /// </summary>
    private static bool IsSingleTag(byte[] tagData) =>
        (tagData[0] == 0xA0) &&
        !FrameFactory.StartsWith(tagData, FrameFactory.TRANSACTION_CONFIRMATION_REQUEST, FrameFactory.TRANSACTION_CONFIRMATION_REQUEST.Length)
        || (tagData[0] == 0xF0) &&
        tagData.Length == 5;
#pragma warning restore IDE0051, RCS1213

    /// <summary>
    /// Drops the tag id byte and appends a length field and the value. The length counts the value
    /// bytes, or 0 for an 0xF0 tag, written as one 0xFF per full 255 then the remainder: a 3-byte
    /// value gives 03, a 300-byte value gives FF 2D.
    /// </summary>
    private static byte[] HeaderTagToDataTagAppend(byte[] payload, byte[] tagData)
    {
        var tagId = tagData[0];
        var tagValueLength = tagData.Length - 1;
        var tagLengthLength =
            (tagId == 0xF0)
            ? 0
            : tagValueLength;
        var tagLengthUnits =
            1 + tagLengthLength / Byte.MaxValue;

        var payloadLength = payload.Length;
        var finalLength = payloadLength + tagLengthUnits + tagValueLength;
        var finalPayload = new byte[finalLength];

        // Copy the previous payload's contents:
        Buffer.BlockCopy(payload, 0, finalPayload, 0, payloadLength);

        for (
            var lengthUnitsToAdd = tagLengthLength;
            lengthUnitsToAdd >= Byte.MaxValue;
            lengthUnitsToAdd -= Byte.MaxValue)
        {
            finalPayload[payloadLength++] = Byte.MaxValue;
        }

        finalPayload[payloadLength++] = unchecked((byte)(tagLengthLength % (Byte.MaxValue)));

        // Append the new TAG:
        Buffer.BlockCopy(
            tagData,
            1,
            finalPayload,
            payloadLength,
            tagValueLength);

        return finalPayload;
    }

    private int GetResultingTotalLength(int tagId)
    {
        var resultingTotalLength = _resultingTotalLength;

        if (resultingTotalLength == -1)
        {
            // On the first add, tag id 0 or at least 3 is accepted and becomes the total; 1, 2 and
            // negative ids throw.
            if ((tagId != 0) && (tagId < 3))
            {
                throw new ArgumentException(ExceptionMessages.InvalidTagId(), nameof(tagId));
            }

            return tagId;
        }

        if (resultingTotalLength == 0)
        {
            if (tagId != 0)
            {
                throw new ArgumentException(ExceptionMessages.InvalidTagId(), nameof(tagId));
            }

            return 0;
        }

        if (tagId < 3)
        {
            throw new ArgumentException(ExceptionMessages.InvalidTagId(), nameof(tagId));
        }

        // Otherwise ids below 3 throw and each id adds to the total: ids 10, 6 and 5 over three
        // adds give 10, 20 and 25, since the second add counts its id plus 4.
        return _resultingTotalLength + tagId;
    }

    private bool HeaderTagToDataTagAppend(int tagId, byte[] payload)
    {
        var totalTagSize = GetResultingTotalLength(tagId);
        if (totalTagSize > _maxDataTagSize)
        {
            return false;
        }

        _resultingTotalLength = totalTagSize;
        _dataTag = payload;
        // The next add will wrap the stored tag in the header together with the new tag.
        _actionToPerform = HeaderTagToDataTagAppendWithLengthUnit;

        return true;
    }

    private bool HeaderTagToDataTagAppendWithLengthUnit(int tagId, byte[] payload)
    {
        var totalTagSize = GetResultingTotalLength((tagId != 0) ? tagId + 4 : tagId);
        if (totalTagSize > _maxDataTagSize)
        {
            return false;
        }

        var dataTag = HeaderTagToDataTagAppend(
            HeaderTagToDataTagAppend(_headerTag, _dataTag), payload);

        // The built bytes are checked too, since the header and length fields add to the size
        // beyond the declared total.
        if (dataTag.Length > _maxDataTagSize)
        {
            return false;
        }

        _resultingTotalLength = totalTagSize;
        _actionToPerform = HeaderTagToDataTagAppendAction;
        _dataTag = dataTag;

        return true;
    }

    private bool HeaderTagToDataTagAppendAction(int tagId, byte[] payload)
    {
        var totalTagSize = GetResultingTotalLength(tagId);
        if (totalTagSize > _maxDataTagSize)
        {
            return false;
        }

        var dataTag = HeaderTagToDataTagAppend(_dataTag, payload);
        if (dataTag.Length > _maxDataTagSize)
        {
            return false;
        }

        _resultingTotalLength = totalTagSize;
        _dataTag = dataTag;

        return true;
    }

    private delegate bool AddStep(int tagId, byte[] payload);
}
