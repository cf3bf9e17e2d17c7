using System.Collections.Generic;

namespace ZalvaRel.Extensions
{
  public static class ByteArrayExtensions
  {
    /// <summary>
    /// Scrambles the bytes in place with a fixed key stream; the same call on the result gives the
    /// original bytes back.
    /// </summary>
    public static void EncryptDecryptBuffer(this byte[] buffer)
    {
      IEnumerator<int> keyStream = new LinearCongruentialGenerator();
      for (int i = 0; i < buffer.Length; i++)
      {
        keyStream.MoveNext();
        buffer[i] ^= (byte)(keyStream.Current >> 8);
      }
    }
  }
}
