/*
 * Maps integer ids to strings that are stored in encoded form in a manifest resource of the
 * executing assembly, and caches the results. GetString answers from the cache under a lock and
 * otherwise calls ResolveString. On first use, ResolveString opens the resource, reads its header
 * and derives a decoding key. The key draws on a seed set by the static constructor, a value from
 * AssemblyGuard and a generator sequence. Each entry is located by an id-derived position,
 * unmasked, optionally decompressed and returned as ASCII or UTF-16 text. Call-stack checks made
 * in both places feed the flags and state, which decide what text comes out.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

internal static partial class ResourceStringDecoder
{
    private sealed partial class StreamBuffer
    {
        private Stream stream;

        private byte[] buffer;

        public StreamBuffer(Stream source)
        {
            this.stream = source;
            this.buffer = new byte[4];
        }
    }

    static ResourceStringDecoder()
    {
        int seedA = -554314767;
        int seedB = 2117569210 + seedA;
        // seedA and seedB only combine constants. Here they fix the dictionary's initial capacity.
        cache = new Dictionary<int, string>(seedA ^ -2082959592 ^ seedB);
        // The trace skips the two innermost frames and reads its frame 0. If that frame does not
        // exist, a full trace and its frame 1 are used instead.
        int skip = 2;
        StackTrace trace = new StackTrace(skip, false);
        skip -= 2;
        StackFrame caller = trace.GetFrame(skip);
        int index = skip;
        if (caller == null)
        {
            trace = new StackTrace();
            index = 1;
            caller = trace.GetFrame(index);
        }

        int mix = -~-~~-(-~~(seedA + -1797619803 - seedB)) ^ -~~-~-~-~(1863194463 - seedA + seedB);
        MethodBase method = caller != null ? caller.GetMethod() : null;
        if (caller != null)
        {
            mix ^= -~~-(-~-~~(seedA + 1803389627 - seedB));
        }

        Type declaringType = method != null ? method.DeclaringType : null;
        // A caller declared on RuntimeMethodHandle is marked as reached through reflection. A
        // frame with no declaring type is decided by IsTrustedCaller, and any other caller counts
        // as trusted. Each outcome xors a different constant into mix.
        if (declaringType == typeof(RuntimeMethodHandle))
        {
            flags |= ResolveFlags.CalledViaReflection;
            mix ^= -2117568403 - seedA + seedB + skip;
        }
        else if (declaringType == null)
        {
            if (IsTrustedCaller(trace, index))
            {
                mix ^= ~-(-~-~-~~-~(-1008916282 + seedA ^ seedB)) - skip;
                flags = ResolveFlags.TrustedCaller | flags;
            }
            else
            {
                mix ^= -~~-~-~-~-~((-2082923008 ^ seedA) - seedB);
                flags |= ResolveFlags.UnknownCaller;
            }
        }
        else
        {
            flags |= ResolveFlags.TrustedCaller;
            mix ^= ~-~-(-~~-~(seedA + -1008963715 + seedB)) - skip;
        }

        // tamperSeed keeps this result until ResolveString's first key derivation reads it and
        // zeroes it.
        tamperSeed += mix;
    }

    /// <summary>
    /// NoInlining keeps GetString and ResolveString as real frames. The two frames skipped by
    /// ResolveString's stack check are then exactly these two, and frame 0 is GetString's caller.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static string GetString(int id)
    {
        // The lock is held for the whole resolve, so the shared reader, key and state fields are
        // used by one thread at a time.
        lock (cache)
        {
            if (cache.TryGetValue(id, out var @string))
            {
                return @string;
            }

            return ResolveString(id, true);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static string ResolveString(int id, bool caching)
    {
        int seedA = -1037042398;
        int seedB = seedA + 588837290;
        string value = null;
        bool redirected = false;
        // The loop repeats only for redirect entries. A redirect replaces id, and the cache is
        // checked again for the new id before any decoding.
        while (true)
        {
            if (redirected && cache.TryGetValue(id, out value))
            {
                return value;
            }

            int key;
            // Only the first call, or the first call after the reader has been released, builds
            // the key. Other calls reuse decodeKey.
            if (reader == null)
            {
                Assembly executing = Assembly.GetExecutingAssembly();
                state |= seedA ^ 662667628 ^ seedB;
                // The resource name is put together two characters at a time from constant-derived
                // ints.
                StringBuilder nameBuilder = new StringBuilder();
                int chars = -947844113 - seedA - seedB;
                nameBuilder.Append((char)(chars >> 16)).Append((char)chars);
                chars = 52023714 + seedA ^ seedB;
                nameBuilder.Append((char)chars).Append((char)(chars >> 16));
                chars = (-124662762 ^ seedA) + seedB;
                nameBuilder.Append((char)(chars >> 16)).Append((char)chars);
                chars = -2022650895 - seedA ^ seedB;
                nameBuilder.Append((char)(chars >> 16)).Append((char)chars);
                chars = (seedA ^ -661074923) + seedB;
                nameBuilder.Append((char)chars);
                Stream resource = executing.GetManifestResourceStream(nameBuilder.ToString());

                int skip = 2;
                StackTrace stackTrace = new StackTrace(skip, false);
                state ^= 588839528 + seedA ^ seedB | skip;
                skip -= 2;
                StackFrame frame = stackTrace.GetFrame(skip);
                int index = skip;
                if (frame == null)
                {
                    stackTrace = new StackTrace();
                    index = 1;
                    frame = stackTrace.GetFrame(index);
                }

                MethodBase method = frame != null ? frame.GetMethod() : null;
                state ^= skip + (-588837162 - seedA + seedB);
                Type declaringType = method != null ? method.DeclaringType : null;
                if (frame == null)
                {
                    state ^= seedA ^ 660884317 ^ seedB;
                }

                // The caller is classified the same way as in the static constructor, and each
                // outcome changes state.
                bool suspicious = declaringType == typeof(RuntimeMethodHandle);
                state ^= seedA + 588837450 - seedB;
                if (!suspicious)
                {
                    suspicious = declaringType == null;
                    if (suspicious)
                    {
                        if (IsTrustedCaller(stackTrace, index))
                        {
                            suspicious = false;
                        }
                        else
                        {
                            state ^= 660884349 ^ seedA ^ seedB;
                        }
                    }
                }

                // stackTrace is always non-null at this point, so bit 32 flips exactly when the
                // caller was judged suspicious.
                if (suspicious == (stackTrace != null))
                {
                    state ^= 32;
                }

                state ^= 1485254008 + seedA + seedB | skip + 1;

                reader = new StreamBuffer(resource);
                // A header value of zero means a single entry-key length is read next. Any other
                // value is the length of one shared key, which is read right away.
                short headerLength = (short)(reader.ajw() ^ (short)(-~~-(-~~-(-~~((seedA ^ 661092467) - seedB)))));
                if (headerLength == 0)
                {
                    fixedLength = (short)(reader.ajw() ^ unchecked((short)(-~~-(-~-~~50))));
                }
                else
                {
                    sharedKey = reader.ajw(headerLength);
                }

                AssemblyName name = GetAssemblyName(executing);
                publicKeyToken = GetPublicKeyToken(name);
                // tamperSeed is read and zeroed here, so the static constructor's stack check
                // affects only this first derivation.
                key = tamperSeed;
                tamperSeed = 0;
                long guardKey = AssemblyGuard.ComputeKey();
                key ^= (int)guardKey;
                key ^= -268836204 - seedA + seedB;
                key ^= 2031311702 ^ seedA ^ seedB;
                int step = seedA + 588837407 - seedB;
                int mixed = key;
                // Every value from the generator is folded into mixed. The finally step runs on
                // the enumerator even if iteration throws.
                GeneratorBase<int> generator = new StateMachines.IntStateMachineC(seedA ^ -661066736 | seedB) { Output = key };
                IValueSource<int> source = generator.GetEnumerator();
                try
                {
                    while (source.__n687ac43721c76292e4525497())
                    {
                        int item = source.__na89ad7ad7856075a96b3dfdf();
                        mixed ^= item - step;
                        step -= mixed + 3 >> 8;
                    }
                }
                finally
                {
                    if (source != null)
                    {
                        source.__ndddfd7eb7d164c9052356cc1();
                    }
                }

                int derived = mixed + (-1639141662 - seedA ^ seedB) ^ (seedA ^ -1643153077) + seedB;
                key ^= ~-~-(-~~-~-~(-1301314929 - seedA + seedB));
                // C# remainder keeps the sign of the dividend, so offset, and with it the key, can
                // come out negative.
                int offset = (-1485244541 - seedA ^ seedB) * derived % ((seedA ^ 618643867) - seedB);
                key = offset + key;
                decodeKey = key;
                state = state & seedA + 857272604 - seedB ^ (seedA ^ -661072230) + seedB;
                // When this flag bit is clear, state is overwritten with a fixed value and the
                // earlier stack results are discarded.
                if (((int)flags & -~~-(-~-~~(-1485247521 - seedA - seedB))) == 0)
                {
                    state = 661108820 ^ seedA ^ seedB;
                }
            }
            else
            {
                key = decodeKey;
            }

            // For this one state value, a fixed three-character string is returned without
            // decoding anything, and it is not cached.
            if (state == 1485291468 + seedA + seedB)
            {
                char[] marker = new char[3];
                marker[0] = (char)(-1485247562 - seedA ^ seedB);
                marker[1] = '0';
                marker[2] = (char)(1485247594 + seedA + seedB);
                value = new string(marker);
                return value;
            }

            // The same id lands at a different offset whenever key differs.
            int position = id ^ (seedA ^ -1147810701) - seedB ^ key;
            position ^= 1354086008 - seedA ^ seedB;
            reader.ajv().Position = position;
            byte[] entryKey;
            if (sharedKey != null)
            {
                entryKey = sharedKey;
            }
            else
            {
                short entryLength;
                // A fixedLength of -1 means each entry stores its own key length, masked with its
                // position.
                if (fixedLength == -1)
                {
                    entryLength = (short)(reader.ajw() ^ 1485221752 + seedA + seedB ^ position);
                }
                else
                {
                    entryLength = fixedLength;
                }

                if (entryLength == 0)
                {
                    entryKey = null;
                }
                else
                {
                    entryKey = reader.ajw(entryLength);
                    for (int i = 0; i != entryKey.Length; i++)
                    {
                        // Byte i is unmasked with byte (i mod 4) of decodeKey. For example, i = 5
                        // uses bits 8 to 15.
                        entryKey[i] ^= (byte)(decodeKey >> ((i & 3) << 3));
                    }
                }
            }

            // One specific header value marks a redirect. Otherwise the set bits mark ASCII,
            // compressed and volatile entries, and the remaining bits give the data length.
            int header = reader.ajx() ^ position ^ -~-~~-(-~~-~(seedA ^ -629926171 ^ seedB)) ^ key;
            if (header == (seedA + 1485247504 | seedB))
            {
                byte[] redirect = reader.ajw(4);
                id = 629926171 ^ seedA ^ seedB ^ key;
                // The four redirect bytes are placed in order 2, 0, 3, 1 from low to high, then
                // xored with the negated value.
                id = (redirect[2] | redirect[3] << 16 | redirect[0] << 8 | redirect[1] << 24) ^ -id;
                redirected = true;
                continue;
            }

            bool isAscii = (header & 662236142 - seedA - seedB) != 0;
            bool isCompressed = (header & (-1734808554 ^ seedA) + seedB) != 0;
            bool isVolatile = (header & (seedA + 51966378 ^ seedB)) != 0;
            header &= (929502185 ^ seedA) - seedB;
            byte[] data = reader.ajw(header);
            byte keyByte = entryKey[1];
            int dataLength = data.Length;
            // Decoding is a running cipher. previous starts from the length and keyByte. Each
            // output byte is keyByte xor the input byte xor (3 + the previous input byte) xor a
            // pad byte.
            byte previous = (byte)(11 + dataLength ^ 7 + keyByte);
            uint rolling = (entryKey[0] | (uint)entryKey[2] << 8) + ((uint)previous << 3);
            ushort pad = 0;
            for (int j = 0; j < dataLength; j++)
            {
                if ((1 & j) == 0)
                {
                    rolling = rolling * (uint)(-1485067693 - seedA ^ seedB) + (uint)((658534573 ^ seedA) - seedB);
                    // The generator state advances on even indexes only. The pad's low byte serves
                    // the even byte and its high byte the following odd byte.
                    pad = (ushort)(rolling >> 16);
                }

                byte padByte = (byte)pad;
                pad >>= 8;
                byte current = data[j];
                data[j] = (byte)(keyByte ^ current ^ 3 + previous ^ padByte);
                previous = current;
            }

            // This extra pass xors byte k with token byte k mod 8, rotated left by three bits. It
            // runs only when having a token matches whether state equals the given value.
            if ((publicKeyToken != null) == (state == (-1484758164 - seedA ^ seedB)))
            {
                for (int k = 0; k < header; k++)
                {
                    byte tokenByte = publicKeyToken[7 & k];
                    tokenByte = (byte)(tokenByte << 3 | tokenByte >> 5);
                    data[k] = (byte)(data[k] ^ tokenByte);
                }
            }

            int check = state - 12;
            int resultLength;
            byte[] payload;
            if (!isCompressed)
            {
                resultLength = header;
                payload = data;
            }
            else
            {
                // The first four bytes give the decompressed length, with bytes 2, 3, 0, 1 placed
                // from low to high. Decompression then starts at offset 4.
                resultLength = data[2] | data[0] << 16 | data[3] << 8 | data[1] << 24;
                payload = new byte[resultLength];
                Decompress(data, 4, payload);
            }

            // An ASCII entry becomes one char per byte only when check matches. Otherwise the
            // payload is read as UTF-16 little-endian.
            if (isAscii && check == (seedA ^ 659458660) - seedB)
            {
                char[] text = new char[resultLength];
                for (int l = 0; l < resultLength; l++)
                {
                    text[l] = (char)payload[l];
                }

                value = new string(text);
            }
            else
            {
                value = Encoding.Unicode.GetString(payload, 0, payload.Length);
            }

            check += (seedA + 588837265 ^ seedB) + (check & 3) << 5;
            // Unless check ends on this value, the decoded text is thrown away. It is replaced by
            // a number formatted with a one-character format string built from constants.
            if (check != -1483635576 - seedA - seedB)
            {
                int number = id + header ^ (seedA + 588687250 ^ seedB) ^ check & (661065467 ^ seedA) - seedB;
                StringBuilder formatBuilder = new StringBuilder();
                int formatChar = -1485247562 - seedA ^ seedB;
                formatBuilder.Append((char)(byte)formatChar);
                value = number.ToString(formatBuilder.ToString());
            }

            // Volatile entries, and calls made with caching false, are never cached. Cached
            // strings are interned.
            if (!isVolatile && caching)
            {
                value = string.Intern(value);
                cache[id] = value;
                // Once the cache reaches this count, the reader, shared key and token are cleared.
                // A later cache miss then goes through the first-use path again, with tamperSeed
                // already zero.
                if (cache.Count == (seedA ^ -661066156) + seedB)
                {
                    reader.ajz();
                    reader = null;
                    sharedKey = null;
                    publicKeyToken = null;
                }
            }

            return value;
        }
    }

    /// <summary>
    /// GetName can throw for some assemblies, so the fallback builds the name from FullName.
    /// </summary>
    private static AssemblyName GetAssemblyName(Assembly assembly)
    {
        try
        {
            return assembly.GetName();
        }
        catch
        {
            return new AssemblyName(assembly.FullName);
        }
    }

    /// <summary>
    /// An empty token, which an assembly without a strong name has, is turned into null so callers
    /// only need to test for null.
    /// </summary>
    private static byte[] GetPublicKeyToken(AssemblyName name)
    {
        byte[] publicKeyToken = name.GetPublicKeyToken();
        if (publicKeyToken != null && publicKeyToken.Length == 0)
        {
            publicKeyToken = null;
        }

        return publicKeyToken;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static bool IsTrustedCaller(StackTrace trace, int index)
    {
        // Looks one frame beyond index. It returns true only for an eight-byte token whose first
        // and last bytes equal fixed values, and a missing frame, method or type gives false.
        Assembly assembly = trace.GetFrame(index + 1)?.GetMethod()?.DeclaringType?.Assembly;
        if (assembly != null)
        {
            AssemblyName name = GetAssemblyName(assembly);
            byte[] array = GetPublicKeyToken(name);
            if (array != null && array.Length == 8 && array[0] == 183 && array[7] == 137)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// A control byte supplies eight flags, read from the lowest bit up. A set flag means a
    /// two-byte back-reference: the first byte's upper six bits plus 3 give a count from 3 to 66,
    /// and the low ten bits of the pair give the distance. For example, 0x05 0x10 copies 4 bytes
    /// from 272 back. A clear flag copies one literal byte.
    /// </summary>
    private static void Decompress(byte[] input, int offset, byte[] output)
    {
        int i = 0;
        // Starting mask at 128 makes the first shift reach 256, which forces a control byte to be
        // read before the first item.
        int mask = 128;
        int control = 0;
        int total = output.Length;
        while (i < total)
        {
            if ((mask = mask << 1) == 256)
            {
                mask = 1;
                control = input[offset++];
            }

            if ((control & mask) != 0)
            {
                int count = (input[offset] >> 2) + 3;
                int distance = (input[offset] << 8 | input[offset + 1]) & 1023;
                offset += 2;
                int source = i - distance;
                // A reference reaching before the start ends decoding, and the rest of output
                // stays zero.
                if (source < 0)
                {
                    return;
                }

                // Bytes are copied one at a time, so a distance shorter than the count repeats
                // recent output. A distance of 1 repeats the last byte.
                while (--count >= 0 && i < total)
                {
                    output[i++] = output[source++];
                }
            }
            else
            {
                output[i++] = input[offset++];
            }
        }
    }

    /// <summary>
    /// Holds 0 when the header supplied a shared key. Otherwise it holds the value read from the
    /// header, where -1 selects per-entry lengths.
    /// </summary>
    private static short fixedLength;

    private static int tamperSeed;

    /// <summary>
    /// Null before the first resolve and again after the cache reaches its limit. Null sends the
    /// next miss through key derivation.
    /// </summary>
    private static StreamBuffer reader;

    private static byte[] publicKeyToken;

    private static int decodeKey;

    private static Dictionary<int, string> cache;

    /// <summary>
    /// Built up from the stack checks. It chooses between the fixed string, the token pass, the
    /// ASCII path and numeric output.
    /// </summary>
    private static int state;

    private static ResolveFlags flags;

    private static byte[] sharedKey;
}
