using System;
using System.Collections.Generic;
using System.IO;

namespace ZalvaRel
{
  /// <summary>
  /// Scrambles the bytes written through it and unscrambles the bytes read through it, with the
  /// same key stream, so a file written with Purpose.Write reads back with Purpose.Read.
  /// </summary>
  public sealed class ObfuscateStream : Stream
  {
    public enum Purpose
    {
      Read,
      Write
    }

    private readonly Stream inner;
    private readonly Purpose purpose;
    private readonly bool leaveOpen;
    private readonly IEnumerator<int> keyStream = new LinearCongruentialGenerator();

    public ObfuscateStream(Stream inner, Purpose purpose, bool leaveOpen)
    {
      this.inner = inner;
      this.purpose = purpose;
      this.leaveOpen = leaveOpen;
    }

    public override bool CanRead => purpose == Purpose.Read;

    public override bool CanWrite => purpose == Purpose.Write;

    public override bool CanSeek => false;

    public override long Length => throw new NotSupportedException();

    public override long Position
    {
      get => throw new NotSupportedException();
      set => throw new NotSupportedException();
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
      if (purpose != Purpose.Read)
        throw new NotSupportedException();
      int read = inner.Read(buffer, offset, count);
      Apply(buffer, offset, read);
      return read;
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
      if (purpose != Purpose.Write)
        throw new NotSupportedException();
      byte[] scrambled = new byte[count];
      Array.Copy(buffer, offset, scrambled, 0, count);
      Apply(scrambled, 0, count);
      inner.Write(scrambled, 0, count);
    }

    private void Apply(byte[] buffer, int offset, int count)
    {
      for (int i = offset; i < offset + count; i++)
      {
        keyStream.MoveNext();
        buffer[i] ^= (byte)(keyStream.Current >> 8);
      }
    }

    public override void Flush()
    {
      inner.Flush();
    }

    public override long Seek(long offset, SeekOrigin origin)
    {
      throw new NotSupportedException();
    }

    public override void SetLength(long value)
    {
      throw new NotSupportedException();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (purpose == Purpose.Write)
          inner.Flush();
        if (!leaveOpen)
          inner.Dispose();
      }
      base.Dispose(disposing);
    }
  }
}
