/*
 * Resolves integer ids to strings stored in an embedded manifest resource and caches the results.
 * The static constructor inspects the call stack, sets flags and adds a derived mask to seed. The
 * first uncached lookup opens the resource, reads the key material and derives baseOffset from
 * seed, a tick value and a sequence; later lookups reuse baseOffset. Each lookup seeks to a
 * position derived from the id, reads an entry header and then either follows a redirect to
 * another id or reads, unscrambles, optionally decompresses and decodes the entry's bytes.
 * ResolveString holds the cache lock around Decrypt, so the shared static state changes under that
 * lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

internal static partial class ManifestStringTable
{
    /// <summary>
    /// Used when no shared key exists: -1 means each entry stores its own key length, and any other
    /// value is the key length for every entry.
    /// </summary>
    private static short keyLength;

    /// <summary>
    /// Written by the static constructor, read and reset to zero by the first initialization in
    /// Decrypt.
    /// </summary>
    private static int seed;

    /// <summary>
    /// Null until the first Decrypt call needs it, and set back to null once the cache reaches its
    /// fixed size.
    /// </summary>
    private static ResourceReader reader;

    /// <summary>
    /// Null when the assembly has no token, because GetPublicKeyToken turns an empty token into
    /// null.
    /// </summary>
    private static byte[] publicKeyToken;

    /// <summary>
    /// Derived once during initialization. It is used both in seeking to entries and in unmasking
    /// per-entry keys.
    /// </summary>
    private static int baseOffset;

    /// <summary>
    /// Maps resolved ids to their interned strings and also serves as the lock object for every
    /// lookup.
    /// </summary>
    private static Dictionary<int, string> cache;

    /// <summary>
    /// Accumulates the results of the stack checks during initialization. Particular values select
    /// the fixed fallback string, the token pass or the number-formatting path in Decrypt.
    /// </summary>
    private static int state;

    private static StackFlags flags;

    /// <summary>
    /// When present, the single key used for every entry, so per-entry key lengths are never read.
    /// </summary>
    private static byte[] sharedKey;

    [MethodImpl(MethodImplOptions.NoInlining)]
    static ManifestStringTable()
    {
        int mask;
        int seedA = -1431177541;
        int depth;
        int seedB = -1884701264 + seedA;
        cache = new Dictionary<int, string>(1884701845 - seedA + seedB);
        depth = 2;
        StackFrame frame;
        // Skips two frames and takes the first remaining one. If that frame does not exist, a full
        // stack trace is taken and frame 1 is used instead.
        StackTrace trace = new StackTrace(depth, false);
        depth -= 2;
        frame = trace.GetFrame(depth);
        int frameIndex = depth;
        if (frame == null)
        {
            trace = new StackTrace();
            frameIndex = 1;
            frame = trace.GetFrame(frameIndex);
        }

        mask = -~~-~-~-(-~~(seedA ^ -364965081 ^ seedB)) ^ -~~-(-~-~-~~(-766292668 - seedA - seedB));
        MethodBase method = frame != null ? frame.GetMethod() : null;
        if (frame != null)
        {
            mask ^= ~-~-(-~~-~((seedA ^ 408665385) + seedB));
        }

        Type declaringType = method != null ? method.DeclaringType : null;
        // A caller reached through RuntimeMethodHandle is flagged as Reflected, and mask changes
        // accordingly.
        if (declaringType == typeof(RuntimeMethodHandle))
        {
            flags = StackFlags.Reflected | flags;
            mask ^= (-1884700527 + seedA ^ seedB) + depth;
        }
        else if (declaringType == null)
        {
            // A frame with no declaring type is accepted only if IsTrustedCaller approves the
            // frame above it.
            if (IsTrustedCaller(trace, frameIndex))
            {
                mask ^= -~~-(-~-~~(1884677229 - seedA + seedB)) - depth;
                flags |= StackFlags.Verified;
            }
            else
            {
                mask ^= -~~-(-~-~-~~(seedA ^ 1863658908 ^ seedB));
                flags |= StackFlags.Unverified;
            }
        }
        else
        {
            flags |= StackFlags.Verified;
            mask ^= -~-~~-(-~-~~(1884677230 - seedA + seedB)) - depth;
        }

        // Added rather than assigned, so it combines with any value already in seed.
        seed += mask;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static string ResolveString(int id)
    {
        string text;
        lock (cache)
        {
            // Cache hits return without touching the resource. Misses decrypt and ask Decrypt to
            // store the result.
            return (!cache.TryGetValue(id, out text)) ? Decrypt(id, cacheResult: true) : text;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static string Decrypt(int id, bool cacheResult)
    {
        int a = 1186591837;
        int b = a + 1615447794;
        int chars;
        int offset;
        StringBuilder format;
        string result = null;
        // The loop exists only for redirect entries, which swap in a new id and continue from the
        // seek step.
        while (true)
        {
            // This branch runs only while reader is null, which is on the first lookup and again
            // after the cache-size reset below.
            if (reader == null)
            {
                Assembly executing = Assembly.GetExecutingAssembly();
                Assembly calling = Assembly.GetCallingAssembly();
                state |= -304725458 - a - b;
                Assembly resourceAssembly = executing;
                format = new StringBuilder();
                chars = (a ^ 1069453546) + b;
                // The manifest resource name is built at run time from these constants, two
                // characters per integer.
                format.Append((char)(chars >> 16)).Append((char)chars);
                chars = -2142443789 + a - b;
                format.Append((char)chars).Append((char)(chars >> 16));
                chars = -1078372078 - a + b;
                format.Append((char)(chars >> 16)).Append((char)chars);
                chars = (-2118373618 ^ a) - b;
                format.Append((char)(chars >> 16)).Append((char)chars);
                chars = a + 1078961900 ^ b;
                format.Append((char)chars).Append((char)(chars >> 16));
                chars = (1044877551 ^ a) + b;
                format.Append((char)(chars >> 16)).Append((char)chars);
                chars = 231002030 - a - b;
                format.Append((char)chars).Append((char)(chars >> 16));
                Stream resource = resourceAssembly.GetManifestResourceStream(format.ToString());

                int depth = 2;
                StackTrace trace = new StackTrace(depth, false);
                state ^= a + 1615441324 ^ b | depth;
                depth -= 2;
                StackFrame frame = trace.GetFrame(depth);
                int frameIndex = depth;
                if (frame == null)
                {
                    trace = new StackTrace();
                    frameIndex = 1;
                    frame = trace.GetFrame(frameIndex);
                }

                MethodBase method = frame != null ? frame.GetMethod() : null;
                state ^= depth + (-1615447666 - a + b);
                Type declaringType = method != null ? method.DeclaringType : null;
                if (frame == null)
                {
                    state ^= a + 1615667109 - b;
                }

                bool untrusted = declaringType == typeof(RuntimeMethodHandle);
                state ^= (507883788 ^ a) + b;
                if (!untrusted)
                {
                    untrusted = declaringType == null;
                    if (untrusted)
                    {
                        if (IsTrustedCaller(trace, frameIndex))
                        {
                            untrusted = false;
                        }
                        else
                        {
                            state ^= -306116545 - a - b;
                        }
                    }
                }

                // The same stack checks as the static constructor, but here they only adjust
                // state.
                if (untrusted == (trace != null))
                {
                    state ^= 32;
                }

                state ^= -507881868 ^ a ^ b | depth + 1;
                reader = new ResourceReader(resource);
                // A first short read of zero means a common key length follows. Any other value is
                // the byte count of the shared key, which is read immediately.
                short keyLen = (short)(reader.avd() ^ (short)(-~~-(-~-~~-~(a + 1615478541 - b))));
                if (keyLen == 0)
                {
                    keyLength = (short)(reader.avd() ^ (short)(-~~-(-~~-(-~~(-1615426773 - a + b)))));
                }
                else
                {
                    sharedKey = reader.avd((int)keyLen);
                }

                // The token is taken from the executing assembly, because calling is overwritten
                // with executing before use.
                calling = executing;
                AssemblyName assemblyName = GetAssemblyName(calling);
                publicKeyToken = GetPublicKeyToken(assemblyName);
                offset = seed;
                // seed is consumed here and then cleared.
                seed = 0;
                // Only the low 32 bits of the long returned by ac.nv() are mixed into offset.
                long ticks = ac.nv();
                offset ^= (int)(uint)ticks;
                offset ^= -223831252 ^ a ^ b;
                offset ^= a + -1094840406 - b;
                int step = (a ^ 507883899) + b;
                int hash = offset;
                ITypedCursor<int> cursor = ((ITypedSequence<int>)new AsyncStateHolders.FlushState(a + 1615447792 - b)
                {
                    Value = hash
                }).GetEnumerator();
                try
                {
                    // Each value from the sequence is XORed into hash, and step shrinks by a
                    // shifted copy of hash. The final hash feeds the adjustment added to offset
                    // below.
                    while (cursor.MoveNext())
                    {
                        int value = cursor.GetCurrent();
                        hash ^= value - step;
                        step -= hash + 3 >> 8;
                    }
                }
                finally
                {
                    if (cursor != null)
                    {
                        cursor.Dispose();
                    }
                }

                int mixed = hash + (-451815264 - a ^ b) ^ a + -1582089689 - b;
                offset ^= ~-~-(-~~-(-~~(a ^ -1672202580 ^ b)));
                int adjust = (a ^ -507880513 ^ b) * mixed % (-1587706117 - a + b);
                offset = adjust + offset;
                // Later lookups skip this branch and start from this value.
                baseOffset = offset;
                state = state & 574771142 + a + b ^ (-306342360 - a ^ b);
                if (((int)flags & ~-~-~-(-~~-~((507883712 ^ a) + b))) == 0)
                {
                    state = -306379438 - a ^ b;
                }
            }
            else
            {
                offset = baseOffset;
            }

            // In this state every lookup returns the same fixed three-character string, without
            // reading the resource.
            if (state == 306379790 + a + b)
            {
                char[] fallback = new char[3];
                fallback[0] = (char)((a ^ -507883526) - b);
                fallback[1] = '0';
                fallback[2] = (char)(306335916 + a + b);
                result = new string(fallback);
                return result;
            }

            int position = id ^ (2101625500 ^ a ^ b) ^ offset;
            position ^= -870900084 + a - b;
            // The entry position depends on both the id and the derived offset, so the same id
            // maps to the same position only while baseOffset stays unchanged.
            reader.avc().Position = (long)position;
            byte[] key;
            if (sharedKey != null)
            {
                key = sharedKey;
            }
            else
            {
                short length;
                if (keyLength == -1)
                {
                    length = (short)(reader.avd() ^ (-1615438146 - a ^ b) ^ position);
                }
                else
                {
                    length = keyLength;
                }

                if (length == 0)
                {
                    key = null;
                }
                else
                {
                    key = reader.avd((int)length);
                    // Per-entry key bytes are unmasked with baseOffset one byte at a time: i=0
                    // uses bits 0–7, i=1 bits 8–15, i=2 bits 16–23, i=3 bits 24–31, and i=4 starts
                    // again at bits 0–7.
                    for (int i = 0; i != key.Length; i++)
                    {
                        key[i] ^= (byte)(baseOffset >> ((3 & i) << 3));
                    }
                }
            }

            int header = reader.ave() ^ position ^ -~~-~-~-~(1519754898 + a - b) ^ offset;
            // A special header value marks a redirect. The four bytes that follow, taken in the
            // order 1, 3, 0, 2 from most to least significant, are XORed with a negated derived
            // value to give the target id.
            if (header == (-1615447794 - a ^ b))
            {
                byte[] redirect = reader.avd(4);
                id = 402028721 + a + b ^ offset;
                id = (redirect[2] | redirect[3] << 16 | redirect[0] << 8 | redirect[1] << 24) ^ -id;
                // A cached target is returned at once. Otherwise the loop decrypts the target, and
                // the result is cached under the target id, not under the id that was first
                // requested.
                if (cache.TryGetValue(id, out result))
                {
                    return result;
                }

                continue;
            }

            // Three header bits select ASCII text, compression and no-caching. The remaining bits,
            // kept by the mask on the next line, are the entry's byte length.
            bool asciiText = (header & (a ^ 1639599890 ^ b)) != 0;
            bool compressed = (header & -1605777678 + a - b) != 0;
            bool noCache = (header & (a ^ 1044754668) + b) != 0;
            header &= a + 1648513107 ^ b;
            byte[] cipherKey = key;
            byte[] data = reader.avd(header);
            // Bytes 0, 1 and 2 of the key seed the decoder, so the key must hold at least three
            // bytes at this point.
            byte keyByte = cipherKey[1];
            int dataLength = data.Length;
            byte previous = (byte)(11 + dataLength ^ keyByte + 7);
            uint rng = (cipherKey[0] | (uint)cipherKey[2] << 8) + ((uint)previous << 3);
            ushort word = 0;
            // Keystream: every even index advances a linear congruential generator and takes its
            // high 16 bits. The even byte uses the low half and the following odd byte the high
            // half. Each output byte XORs keyByte, the previous input byte plus 3, and the stream
            // byte. previous then becomes the input byte, so each byte depends on the one before
            // it.
            for (int i = 0; i < dataLength; i++)
            {
                if ((1 & i) == 0)
                {
                    rng = rng * (uint)((a ^ -507573487) - b) + (uint)(308866839 + a + b);
                    word = (ushort)(rng >> 16);
                }

                byte low = (byte)word;
                word >>= 8;
                byte current = data[i];
                data[i] = (byte)(keyByte ^ current ^ previous + 3 ^ low);
                previous = current;
            }

            byte[] plain = data;
            // Optional second pass: each byte is XORed with a public-key-token byte, cycling
            // through eight bytes, each rotated left by 3 bits. The pass depends on both token
            // presence and state.
            if ((publicKeyToken != null) != !(state == -304728014 - a - b))
            {
                for (int i = 0; i < header; i++)
                {
                    byte tokenByte = publicKeyToken[7 & i];
                    tokenByte = (byte)(tokenByte << 3 | tokenByte >> 5);
                    plain[i] = (byte)(plain[i] ^ tokenByte);
                }
            }

            int check = state - 12;
            int textLength;
            byte[] bytes;
            if (!compressed)
            {
                textLength = header;
                bytes = plain;
            }
            else
            {
                // Compressed entries start with the output length, its bytes taken in the order 1,
                // 0, 3, 2 from most to least significant. Decompression reads from offset 4.
                textLength = plain[2] | plain[0] << 16 | plain[3] << 8 | plain[1] << 24;
                bytes = new byte[textLength];
                Decompress(plain, 4, bytes);
            }

            // The ASCII path widens each byte to one character. Every other case decodes all bytes
            // as UTF-16 little-endian text.
            if (asciiText && check == 307943630 + a + b)
            {
                char[] text = new char[textLength];
                for (int i = 0; i < textLength; i++)
                {
                    text[i] = (char)bytes[i];
                }

                result = new string(text);
            }
            else
            {
                result = Encoding.Unicode.GetString(bytes, 0, bytes.Length);
            }

            check += (a ^ -507883629) - b + (check & 3) << 5;
            // When the state check fails, the decoded text is discarded and a number derived from
            // the header, the id and check is formatted instead.
            if (check != (-304801742 - a ^ b))
            {
                int number = header + id ^ a + 1616384362 - b ^ check & -1615446501 - a + b;
                format = new StringBuilder();
                chars = 1615447738 + a ^ b;
                format.Append((char)(byte)chars);
                result = number.ToString(format.ToString());
            }

            // Results are interned and cached unless the entry's no-cache bit is set or the caller
            // passed false.
            if (!noCache & cacheResult)
            {
                result = string.Intern(result);
                cache[id] = result;
                // When the cache reaches this fixed count, the reader and key material are
                // dropped, so the next uncached lookup runs the initialization branch again.
                if (cache.Count == -306335247 - a - b)
                {
                    reader.avg();
                    reader = null;
                    sharedKey = null;
                    publicKeyToken = null;
                }
            }

            return result;
        }
    }

    private static AssemblyName GetAssemblyName(Assembly assembly)
    {
        // GetName can throw, so the name is rebuilt from FullName instead.
        try
        {
            return assembly.GetName();
        }
        catch
        {
            return new AssemblyName(assembly.FullName);
        }
    }

    private static byte[] GetPublicKeyToken(AssemblyName name)
    {
        // An empty token becomes null, so callers need only a null check for an assembly without a
        // token.
        byte[] token = name.GetPublicKeyToken();
        if (token != null && token.Length == 0)
        {
            token = null;
        }

        return token;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static bool IsTrustedCaller(StackTrace trace, int frameIndex)
    {
        // Inspects the frame just above frameIndex. It returns true only when that method's
        // assembly has an eight-byte token whose first and last bytes match the constants below.
        StackFrame frame = trace.GetFrame(frameIndex + 1);
        Assembly assembly = frame != null ? frame.GetMethod()?.DeclaringType?.Assembly : null;
        if (assembly != null)
        {
            AssemblyName name = GetAssemblyName(assembly);
            byte[] token = GetPublicKeyToken(name);
            if (token != null && token.Length == 8 && token[0] == 183 && token[7] == 137)
            {
                return true;
            }
        }

        return false;
    }

    private static void Decompress(byte[] source, int index, byte[] target)
    {
        // Decoding of back-references: a control byte is read before every eight items, and bit
        // starts at 128 so the first shift reaches 256 and loads the first control byte. A clear
        // bit copies one literal byte. A set bit reads two bytes: the length is the top six bits
        // of the first byte plus 3 (3 to 66), and the distance is the low ten bits of both (0 to
        // 1023).
        int written = 0;
        int control = 0;
        int bit = 128;
        int total = target.Length;
        while (written < total)
        {
            bit <<= 1;
            if (bit == 256)
            {
                bit = 1;
                control = source[index++];
            }

            if ((control & bit) != 0)
            {
                int count = (source[index] >> 2) + 3;
                int distance = ((source[index] << 8) | source[index + 1]) & 0x3FF;
                index += 2;
                // Example: the bytes 0x08 0x05 give count (8>>2)+3 = 5 and distance 0x0805 & 0x3FF
                // = 5, so five bytes are copied from five positions back. Because the copy goes
                // byte by byte, overlapping runs repeat earlier output. A distance that reaches
                // before the start stops decoding and leaves the rest of target zero.
                int from = written - distance;
                if (from < 0)
                {
                    return;
                }

                while (--count >= 0 && written < total)
                {
                    target[written++] = target[from++];
                }
            }
            else
            {
                target[written++] = source[index++];
            }
        }
    }

    private sealed partial class ResourceReader
    {
        /// <summary>
        /// Holds the embedded resource stream, with a four-byte scratch buffer beside it.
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
