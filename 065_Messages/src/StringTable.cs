/*
 * Returns text for an integer key from a manifest resource, decoding each entry on first request
 * and caching it. On the first miss, Decrypt opens the resource, reads its key header and derives
 * a seed from seedOffset. After that, each key is mixed into a stream position. The entry there is
 * unmasked with a key block and the seed, and can optionally be unmasked again with the assembly's
 * public key token, decompressed, or redirected to another key. All shared state is static, and
 * GetString holds the cache lock for the whole decode.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

internal static partial class StringTable
{
  private static byte[] publicKeyToken;
  private static short sharedKeyIndex;
  private static byte[] sharedKey;
  private static int seed;
  private static int seedOffset;
  private static ResourceReader reader;
  /// <summary>
  /// Holds decoded strings by key. Its instance is also the lock object that serializes every
  /// access to the reader and the key fields.
  /// </summary>
  private static Dictionary<int, string> cache;
  private static int state;
  private static ResourceFlags flags;

  [MethodImpl(MethodImplOptions.NoInlining)]
  static StringTable()
  {
    int first = -845691439;
    int second = first ^ 660491829;
    cache = new Dictionary<int, string>(-1201581431 - first - second);
    // seedOffset is consumed and reset to zero the first time Decrypt initializes the reader.
    seedOffset += -~-~~-(-~-~~(first + 65311769 ^ second));
    flags |= ResourceFlags.Loaded;
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  internal static string GetString(int key)
  {
    lock (cache)
    {
      if (cache.TryGetValue(key, out string obj))
      {
        return obj;
      }

      // The decode runs inside the lock, so two threads never move the shared stream position at
      // the same time.
      return Decrypt(key, true);
    }
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  private static string Decrypt(int key, bool addToCache)
  {
    int baseValue = -233239838;
    int offset = -1564940132 + baseValue;

    for (;;)
    {
      int mix;
      // Initialization happens only while no reader is open. Later calls reuse the stored seed as
      // their mix.
      if (reader == null)
      {
        Assembly executingAssembly = Assembly.GetExecutingAssembly();
        state |= -2031981346 - baseValue ^ offset;

        // Find the resource stream.
        StringBuilder builder = new StringBuilder();
        int chars = baseValue + -1726340694 + offset;
        builder.Append((char)chars).Append((char)(chars >> 16));
        chars = -1494426018 - baseValue ^ offset;
        builder.Append((char)chars).Append((char)(chars >> 16));
        chars = baseValue + -1725947480 + offset;
        builder.Append((char)chars).Append((char)(chars >> 16));
        chars = (baseValue ^ 1187060067) - offset;
        builder.Append((char)(chars >> 16)).Append((char)chars);
        chars = -1564948331 + baseValue ^ offset;
        builder.Append((char)chars);
        Stream stream = executingAssembly.GetManifestResourceStream(builder.ToString());

        reader = new ResourceReader(stream);

        // If the header value is zero, a per-entry key length follows; a stored value of -1 means
        // each entry carries its own length. Otherwise, that many bytes form one key shared by
        // every entry.
        short keyIndex = (short)(reader.ReadInt16() ^ (short)(-~~-(-~~-~-~(-2031424083 - baseValue - offset))));
        if (keyIndex == 0)
        {
          sharedKeyIndex = (short)(reader.ReadInt16() ^ (short)(-~~-~-(-~~-~((-1724605682 ^ baseValue) + offset))));
        }
        else
        {
          sharedKey = reader.ReadBytes(keyIndex);
        }

        // Load the key.
        AssemblyName name = GetAssemblyName(executingAssembly);
        // This is null for an assembly without a public key token, which affects the optional
        // token step below.
        publicKeyToken = GetPublicKeyToken(name);

        mix = seedOffset;
        seedOffset = 0;
        mix ^= -1895456238 - baseValue ^ offset;
        mix ^= (baseValue ^ 23017172) - offset;

        int step = 1564940249 - baseValue + offset;
        int accumulator = mix;

        // The seed folds the consumed seedOffset with every item of this sequence, and then
        // combines the result with a modular product.
        ITypedSequenceSource<int> source = new ValueBoxes.ReplicaValueBox(baseValue ^ -1724447134 | offset) { Score = accumulator };
        ITypedSequenceCursor<int> cursor = source.GetEnumerator();
        try
        {
          while (cursor.MoveNext())
          {
            int item = cursor.Current();
            accumulator ^= item - step;
            step -= 3 + accumulator >> 8;
          }
        }
        finally
        {
          if (cursor != null)
          {
            cursor.Dispose();
          }
        }

        int folded = accumulator + (-1768196496 - baseValue + offset) ^ (-476088983 + baseValue ^ offset);
        mix ^= -~-~-~~-~(baseValue ^ 433822718 ^ offset);
        int product = ((baseValue ^ 1724580553) - offset) * folded % (2059161485 + baseValue + offset);
        mix = product + mix;

        seed = mix;
        state = state & -1995112174 + baseValue + offset ^ -2031413020 - baseValue - offset;

        if (((int)flags & -~-~~-(-~-~~((-1724447082 ^ baseValue) + offset))) == 0)
        {
          state = -2031375846 - baseValue - offset;
        }
      }
      else
      {
        mix = seed;
      }

      // In this state value, a fixed three-character string is returned without touching the
      // stream.
      if (state == (baseValue ^ 1724404262 ^ offset))
      {
        char[] marker = new char[3];
        marker[0] = (char)(-2031419720 - baseValue - offset);
        marker[1] = '0';
        marker[2] = (char)((baseValue ^ -1724447176) + offset);
        return new string(marker);
      }

      // The requested key, mixed with the seed, gives the byte offset of the entry within the
      // resource.
      int position = key ^ (baseValue + -145616722 ^ offset) ^ mix;
      position ^= (baseValue ^ -226082310) - offset;

      // Get the contents.
      reader.GetStream().Position = position;
      byte[] blockKey;
      if (sharedKey != null)
      {
        blockKey = sharedKey;
      }
      else
      {
        short blockIndex;
        if (sharedKeyIndex == -1)
        {
          blockIndex = (short)(reader.ReadInt16() ^ 1564939902 - baseValue + offset ^ position);
        }
        else
        {
          blockIndex = sharedKeyIndex;
        }
        if (blockIndex == 0)
        {
          blockKey = null;
        }
        else
        {
          blockKey = reader.ReadBytes(blockIndex);

          // Byte i of a per-entry key is XORed with seed byte i mod 4. For example, index 5 uses
          // bits 8 to 15 of the seed.
          for (int i = 0; i != blockKey.Length; i++)
          {
            blockKey[i] ^= (byte)(seed >> ((3 & i) << 3));
          }
        }
      }

      int data = reader.ReadInt32() ^ position ^ -~~-(-~-~~((-847434617 ^ baseValue) - offset)) ^ mix;
      // One header value marks a redirect. The next four bytes give a new key, which is returned
      // from the cache if present and is otherwise decoded by looping again.
      if (data == (1564940130 - baseValue | offset))
      {
        byte[] redirect = reader.ReadBytes(4);
        key = 866464902 ^ baseValue ^ offset ^ mix;
        key = (redirect[2] | redirect[3] << 16 | redirect[0] << 8 | redirect[1] << 24) ^ -key;
        if (cache.TryGetValue(key, out string cached))
        {
          return cached;
        }
        continue;
      }

      // Three header bits select single-byte characters, a compressed body, and skipping the
      // cache. The remaining bits give the payload length in bytes.
      bool typed = (data & baseValue + -116063840 + offset) != 0;
      bool embedded = (data & (650705308 ^ baseValue) - offset) != 0;
      bool decodingReturned = (data & (-1494548896 - baseValue ^ offset)) != 0;
      data &= -1995112033 + baseValue + offset;
      byte[] keyBytes = blockKey;
      byte[] payload = reader.ReadBytes(data);

      byte keyByte = keyBytes[1];
      int length = payload.Length;
      byte previous = (byte)(11 + length ^ 7 + keyByte);
      uint generator = (keyBytes[0] | (uint)keyBytes[2] << 8) + ((uint)previous << 3);
      ushort bits = 0;
      for (int index = 0; index < length; ++index)
      {
        // The generator advances once every two bytes. Its upper 16 bits supply the masks, first
        // the low byte and then the high byte.
        if ((1 & index) == 0)
        {
          generator = unchecked(generator * (uint)(1724627553 ^ baseValue ^ offset) + (uint)(baseValue + -1562409121 - offset));
          bits = (ushort)(generator >> 16);
        }

        byte maskByte = (byte)bits;
        bits >>= 8;
        byte cipherByte = payload[index];
        // Each plain byte depends on the previous cipher byte, so the payload must be decoded
        // front to back. The first byte is chained to a value derived from the length and a key
        // byte instead.
        payload[index] = (byte)(keyByte ^ cipherByte ^ 3 + previous ^ maskByte);
        previous = cipherByte;
      }

      // When applied, each byte is also XORed with a public key token byte, cycling through the
      // token's 8 bytes, with each token byte rotated left by 3.
      if (publicKeyToken != null != !(state == (-2031974694 - baseValue ^ offset)))
      {
        for (int index = 0; index < data; ++index)
        {
          byte tokenByte = publicKeyToken[index & 7];
          tokenByte = (byte)(tokenByte << 3 | tokenByte >> 5);
          payload[index] = (byte)(payload[index] ^ tokenByte);
        }
      }

      int check = state - 12;
      int count;
      byte[] decoded;
      if (!embedded)
      {
        count = data;
        decoded = payload;
      }
      else
      {
        // A compressed body begins with its decoded length. Its bytes are ordered 2, 3, 0, 1 from
        // least to most significant, and the data follows at offset 4.
        count = payload[2] | payload[0] << 16 | payload[3] << 8 | payload[1] << 24;
        decoded = new byte[count];
        Decompress(payload, 4, decoded);
      }

      string text;
      // Text uses one byte per character only when the typed bit is set and the state check
      // matches. Otherwise it is decoded as UTF-16 little-endian.
      if (typed && check == baseValue + -1563332330 - offset)
      {
        char[] chArray = new char[count];
        for (int index = 0; index < count; ++index)
        {
          chArray[index] = (char)decoded[index];
        }
        text = new string(chArray);
      }
      else
      {
        text = Encoding.Unicode.GetString(decoded, 0, decoded.Length);
      }

      check += 1564940259 - baseValue + offset + (3 & check) << 5;
      // If the adjusted state check fails, the decoded text is replaced by a number derived from
      // the length, key and check, formatted with a one-character format string.
      if (check != (baseValue ^ 1724932358 ^ offset))
      {
        int number = data + key ^ -2030483240 - baseValue - offset ^ check & (-1564939375 + baseValue ^ offset);
        StringBuilder format = new StringBuilder();
        int formatChar = -2031419720 - baseValue - offset;
        format.Append((char)(byte)formatChar);
        text = number.ToString(format.ToString());
      }

      if (!decodingReturned & addToCache)
      {
        text = string.Intern(text);
        cache[key] = text;
        // Once the cache reaches a fixed size, the stream is closed, and the reader and key
        // material are dropped.
        if (cache.Count == (-1724446796 ^ baseValue) + offset)
        {
          reader.Close();
          reader = null;
          sharedKey = null;
          publicKeyToken = null;
        }
      }

      return text;
    }
  }

  private static AssemblyName GetAssemblyName(Assembly assembly)
  {
    try
    {
      // If GetName throws, the name is parsed from FullName instead.
      return assembly.GetName();
    }
    catch
    {
      return new AssemblyName(assembly.FullName);
    }
  }

  private static byte[] GetPublicKeyToken(AssemblyName name)
  {
    byte[] token = name.GetPublicKeyToken();

    // An empty token is treated like a missing one.
    if (token != null && token.Length == 0)
    {
      token = null;
    }

    return token;
  }

  /// <summary>
  /// Expands a back-reference format into dst until it is full. Flag bytes are read lazily, and
  /// their bits are consumed lowest first, one bit per item. A set bit means a two-byte reference:
  /// the top 6 bits of the first byte plus 3 give the copy length (3 to 66), and the low 10 bits
  /// give the distance back (0 to 1023). For example, 0x0C 0x05 copies 6 bytes from 5 bytes back. A
  /// clear bit copies one literal byte.
  /// </summary>
  private static void Decompress(byte[] src, int srcOffset, byte[] dst)
  {
    int dstOffset = 0;
    int bit = 128;
    int flagByte = 0;
    int length = dst.Length;
    while (dstOffset < length)
    {
      // bit starts at 128, so the first shift reaches 256 and reads the first flag byte.
      if ((bit <<= 1) == 256)
      {
        bit = 1;
        flagByte = src[srcOffset++];
      }
      if ((flagByte & bit) != 0)
      {
        int copyCount = (src[srcOffset] >> 2) + 3;
        int distance = ((src[srcOffset] << 8) | src[srcOffset + 1]) & 1023;
        srcOffset += 2;
        int copyFrom = dstOffset - distance;
        // A reference pointing before the start of dst ends decoding and leaves the rest of dst
        // zeroed.
        if (copyFrom < 0)
        {
          return;
        }
        // The bytes are copied one at a time, so an overlapping reference can repeat recent
        // output.
        while (--copyCount >= 0 && dstOffset < length)
        {
          dst[dstOffset++] = dst[copyFrom++];
        }
      }
      else
      {
        dst[dstOffset++] = src[srcOffset++];
      }
    }
  }

  private sealed partial class ResourceReader
  {
    /// <summary>
    /// Holds the resource stream and a four-byte scratch buffer.
    /// </summary>
    private Stream stream;
    private byte[] buffer;

    public ResourceReader(Stream stream)
    {
      this.stream = stream;
      buffer = new byte[4];
    }
  }
}
