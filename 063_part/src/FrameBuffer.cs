/*
 * Reassembles one incoming frame from single bytes: either a quoted ASCII text or a binary frame
 * that starts with the trigger byte 0x5E. Stuff appends each accepted byte and uses the previous
 * byte to undo escaping. IsComplete decides from the frame kind when the frame is finished, and
 * GetPayload or GetQuotedText then read it out. Reset is needed before the next frame, since a
 * complete buffer refuses further bytes.
 */
using System;
using System.Text;

internal sealed class FrameBuffer
{
    private const byte TRIGGER = 0x5E;

    private readonly int _headerLength;
    private readonly int _maxTextLength;
    private bool _wrongCharSet;

    private byte[] _data;
    private int _currentLength;

    private byte _lastByte;

    internal FrameBuffer(int headerLength, int maxTextLength)
    {
        _data = new byte[259 + headerLength];
        _headerLength = headerLength;
        _maxTextLength = maxTextLength;

        Reset();
    }

    internal bool IsComplete()
    {
        if (_wrongCharSet || (_currentLength <= 0))
        {
            return false;
        }

        if (_data[0] == '"')
        {
            return (_currentLength >= 2) && (_data[_currentLength - 1] == '"');
        }

        if (_currentLength <= _headerLength + 2)
        {
            return false;
        }

        if ((_data[1] & 0x0F) != 0)
        {
            return true;
        }

        // When the low four bits of the second byte are zero, the byte at index headerLength + 2
        // gives the length: with headerLength 1 and a 4 there, the frame completes at 10 bytes.
        return _currentLength == _headerLength + _data[_headerLength + 2] + 5;
    }

    internal bool IsQuoted() => (_currentLength > 0) && (_data[0] == '"');

    internal string GetQuotedText()
    {
        if ((_currentLength < 2) || (_data[0] != '"') || (_data[_currentLength - 1] != '"'))
        {
            return null;
        }

        return Encoding.ASCII.GetString(_data, 1, _currentLength - 2);
    }

    internal byte[] GetPayload()
    {
        if (_currentLength > 1 && _data[0] == TRIGGER)
        {
            var result = new byte[_currentLength - 1];
            Buffer.BlockCopy(_data, 1, result, 0, _currentLength - 1);
            return result;
        }
        return new byte[0];
    }

    internal bool Stuff(byte value)
    {
        if (IsComplete())
        {
            return false;
        }

        var dataBackupByte = _lastByte;
        _lastByte = value;

        // After a trigger, 0xFF marks an escaped trigger and is dropped, the trigger already being
        // stored; any other byte discards the buffer, starts a new frame with the trigger, then
        // stores this byte.
        if (dataBackupByte == TRIGGER)
        {
            if (value == 0xFF)
            {
                return true;
            }
            Reset();
            AdjustDataSize(TRIGGER);
        }

        if (_currentLength == 0)
        {
            if (value == '"')
            {
                _wrongCharSet = _maxTextLength == 0;
            }
            else if (value == TRIGGER)
            {
                _wrongCharSet = false;
            }
            else
            {
                _wrongCharSet = true;
            }
        }
        else if (_data[0] == '"')
        {
            // Inside a quoted frame the flag latches on a control or non-ASCII byte, a trigger, or
            // reaching the maximum text length, and stays set until a reset.
            _wrongCharSet |= (value < 32) || (value > 127) || (value == TRIGGER) || !(_currentLength < _maxTextLength);
        }

        if (_wrongCharSet)
        {
            return false;
        }

        AdjustDataSize(value);
        return true;
    }

    private void AdjustDataSize(byte value)
    {
        var newLength = _currentLength + 1;
        if (newLength > _data.Length)
        {
            var doubledLength = Math.Max(_data.Length << 1, newLength);
            var reallocatedData = new byte[doubledLength];
            Buffer.BlockCopy(_data, 0, reallocatedData, 0, Math.Min(_data.Length, doubledLength));
            _data = reallocatedData;
        }

        _data[_currentLength] = value;
        _currentLength = newLength;
    }

    internal void Reset()
    {
        _currentLength = 0;
        _lastByte = 0;
        _wrongCharSet = false;
    }
}
