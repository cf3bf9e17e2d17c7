/*
 * Disposable contract for reading and updating single bytes by index.
 */
using System;

internal interface IByteBuffer : IDisposable
{
    void ReadByte(int index, out byte value);
    void UpdateByte(int index, ref byte value);
}
