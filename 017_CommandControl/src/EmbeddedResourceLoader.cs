/*
 * Loads embedded resources and bitmaps, with a fallback lookup for resources that the usual
 * type-and-name lookup cannot find. The fallback applies only to types of this assembly.
 * FindResourceName reads an encoded index resource from this assembly and decodes its records byte
 * by byte, using a running position and a key built from the index's first bytes. It compares each
 * record's stored type-name length and hash against the requested type. On a match it searches the
 * assembly's resource names for one ending in '.' plus the requested name whose prefix has the
 * stored length and hash, and that resource is opened instead.
 */
using System;
using System.IO;
using System.Drawing;
using System.Reflection;

internal static class EmbeddedResourceLoader
{
    /// <summary>
    /// The assembly that holds this class and the index resource; the fallback runs only for types
    /// from it.
    /// </summary>
    private static readonly Assembly ResourceAssembly;

    static EmbeddedResourceLoader()
    {
        ResourceAssembly = typeof(EmbeddedResourceLoader).Assembly;
    }

    /// <summary>
    /// Tries the usual lookup first and returns any stream it finds. Only when that fails, all
    /// arguments are non-null and the type belongs to this assembly does it go on to
    /// FindResourceName. A null result means neither lookup found the resource.
    /// </summary>
    internal static Stream GetResourceStream(Assembly assembly, Type type, string name)
    {
        Stream stream = assembly.GetManifestResourceStream(type, name);

        if (stream != null)
        {
            return stream;
        }

        if ((assembly == null) || (type == null) || (name == null))
        {
            return stream;
        }

        if (type.Assembly != ResourceAssembly)
        {
            return stream;
        }

        string resourceName = FindResourceName(assembly, type, name);

        if (resourceName != null)
        {
            stream = assembly.GetManifestResourceStream(resourceName);
        }

        return stream;
    }

    /// <summary>
    /// XORs the byte with the key and with a mask computed from the current position, then advances
    /// the position by one, wrapping at 256. Every byte must therefore be decoded in stream order
    /// for later bytes to come out right.
    /// </summary>
    private static byte DecodeByte(byte value, ref byte position, byte key)
    {
        value = (byte)(value ^ key ^ (position ^ ((position & 1) << (2 + position & 3))));
        position = (byte)(position + 1);
        return value;
    }

    /// <summary>
    /// Narrows a ReadByte result to a byte, so an end-of-stream -1 becomes 255.
    /// </summary>
    private static byte DecodeByte(int value, ref byte position, byte key)
    {
        return DecodeByte((byte)value, ref position, key);
    }

    /// <summary>
    /// Hashes the UTF-16 little-endian bytes of the text. It adds each byte and mixes the sum with
    /// shifts and XORs, then applies a final three-step mix; the uint arithmetic wraps on overflow
    /// in the default unchecked context.
    /// </summary>
    private static int ComputeHash(string text)
    {
        uint hash = 0u;

        foreach (byte value in System.Text.Encoding.Unicode.GetBytes(text))
        {
            hash += value;
            hash += hash << 10;
            hash ^= hash >> 6;
        }

        hash += hash << 3;
        hash ^= hash >> 11;
        hash += hash << 15;

        return (int)hash;
    }

    /// <summary>
    /// Algorithm byte 1 selects the text hash; any other value yields the same fixed number
    /// whatever the text.
    /// </summary>
    private static int ComputeHash(byte algorithm, string text)
    {
        switch (algorithm)
        {
            case 1:
                return ComputeHash(text);
            default:
                return 1282383;
        }
    }

    /// <summary>
    /// Returns the full manifest name for the type and name, or null in any of these cases: the
    /// index resource is missing, the type has no full name, the assembly has no resources, or the
    /// end record is reached without a match.
    /// </summary>
    private static string FindResourceName(Assembly assembly, Type type, string name)
    {
        if ((type == null) || (name == null))
        {
            return null;
        }

        Stream stream = ResourceAssembly.GetManifestResourceStream(ResourceStrings.Get(2145153140));
        if (stream == null)
        {
            return null;
        }
        using (stream)
        {
            string typeName = type.FullName;
            if (typeName == null)
            {
                return null;
            }
            // For a nested type, only the outer type's name before '+' is compared.
            int nestedIndex = typeName.IndexOf('+');
            if (nestedIndex != -1)
            {
                typeName = typeName.Substring(0, nestedIndex);
            }
            // The first five bytes go into slots 1 to 5 and are mixed into the key used for all
            // later bytes; decoding positions then start at 5.
            byte[] record = new byte[6];
            stream.Read(record, 1, 5);
            byte keyByte = (byte)(((record[1] | (0x12 ^ (record[3] + record[2]))) + (record[2] >> 3)) | ((record[5] << 2) + (record[3] ^ 0x38)) | ((record[1] & 0xFC) ^ (record[4] << 7)));
            string[] resourceNames = GetResourceNames(assembly);
            if (resourceNames == null || resourceNames.Length == 0)
            {
                return null;
            }
            byte position = 5;
            while (true)
            {
                // Each record starts with a two-byte little-endian length and a type byte, and
                // type 2 ends the scan. The length includes the type byte, so subtracting one
                // gives the payload size.
                short length = (short)(DecodeByte(stream.ReadByte(), ref position, keyByte) | (DecodeByte(stream.ReadByte(), ref position, keyByte) << 8));
                byte recordType = DecodeByte(stream.ReadByte(), ref position, keyByte);
                if (recordType == 2)
                {
                    break;
                }
                length--;
                switch (recordType)
                {
                    // A type 1 payload is read into slots 3 onward of a fresh array and decoded in
                    // place; slots 0 to 2 stay zero.
                    case 1:
                        {
                            int recordLength = length + 3;
                            record = new byte[recordLength];
                            stream.Read(record, 3, length);
                            for (short i = 3; i != recordLength; i = (short)(i + 1))
                            {
                                record[i] = DecodeByte(record[i], ref position, keyByte);
                            }
                            break;
                        }
                    // Other record types are skipped. The position is advanced by the skipped
                    // length so decoding of the next record stays in step.
                    default:
                        stream.Seek(length, SeekOrigin.Current);
                        position = (byte)(position + length);
                        break;
                }
                switch (recordType)
                {
                    case 1:
                        {
                            // The cheap length check comes first, then the type-name hash is
                            // compared with a value assembled from scattered payload bytes. A
                            // mismatch moves on to the next record.
                            int typeNameLength = record[15] | (record[13] << 8);
                            if (typeName.Length != typeNameLength)
                            {
                                break;
                            }
                            byte typeAlgorithm = record[10];
                            int typeHash = ComputeHash(typeAlgorithm, typeName);
                            int expectedTypeHash = record[16] | (record[8] << 8) | (record[12] << 16) | (record[14] << 24);
                            if (typeHash != expectedTypeHash)
                            {
                                break;
                            }
                            int prefixLength = record[3] | (record[4] << 8);
                            byte prefixAlgorithm = record[6];
                            int expectedPrefixHash = record[5] | (record[7] << 8) | (record[9] << 16) | (record[11] << 24);
                            // A resource name qualifies when it has '.' right after prefixLength
                            // characters, ends with name, is exactly prefix plus '.' plus name
                            // long, and its prefix hashes to the stored value. The first
                            // qualifying name wins. Example: with prefixLength 4 and name
                            // icon.png, a candidate must be 13 characters long with '.' at index
                            // 4.
                            foreach (string resourceName in resourceNames)
                            {
                                if (resourceName.Length <= prefixLength || resourceName[prefixLength] != '.' || !resourceName.EndsWith(name, StringComparison.InvariantCulture))
                                {
                                    continue;
                                }
                                string prefix = resourceName.Substring(0, prefixLength);
                                int prefixHash = ComputeHash(prefixAlgorithm, prefix);
                                if (prefixHash == expectedPrefixHash && resourceName.Length == prefixLength + 1 + name.Length)
                                {
                                    return resourceName;
                                }
                            }
                            break;
                        }
                }
            }
            // Reached only when a type 2 record ends the scan without a match.
            return null;
        }
    }

    /// <summary>
    /// Falls back to the Bitmap(Type, string) constructor when no stream is found. Otherwise the
    /// bitmap is built from the found stream inside a using block.
    /// </summary>
    internal static Bitmap LoadBitmap(Type type, string name)
    {
        Stream stream = GetResourceStream(type.Module.Assembly, type, name);
        if (stream == null)
        {
            return new Bitmap(type, name);
        }
        Bitmap result;
        using (stream)
        {
            result = new Bitmap(stream);
        }
        return result;
    }

    internal static string[] GetResourceNames(Assembly assembly)
    {
        return assembly.GetManifestResourceNames();
    }
}
