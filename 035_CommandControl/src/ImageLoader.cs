using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Reflection;

/// <summary>
/// Loads images and resource streams from assemblies.
/// </summary>
internal static class ImageLoader
{
    /// <summary>
    /// Only used for accessing the resources of this assembly.
    /// </summary>
    private static readonly Assembly myAssembly;

    /// <summary>
    /// Static initializer.
    /// </summary>
    static ImageLoader()
    {
        // This assembly is both the source of the index resource and the test that limits the
        // fallback in OpenResourceStream.
        myAssembly = typeof(ImageLoader).Assembly;
    }

    /// <summary>
    /// Gets the resource stream from a specified file name in a specified assembly.
    /// </summary>
    /// <param name="source">The assembly with the resources.</param>
    /// <param name="caller">The class of the resource owner.</param>
    /// <param name="fileName">The file name.</param>
    /// <returns>Returns a stream to the resource, or if the file
    /// name was not found, a stream to any resource with a recognizable
    /// file name.</returns>
    internal static Stream OpenResourceStream(Assembly source, Type caller, string fileName)
    {
        // The direct lookup is tried first. The fallback runs only when it finds nothing.
        Stream result = source.GetManifestResourceStream(caller, fileName);

        if (result != null)
        {
            return result;
        }

        if (source == null || caller == null || fileName == null)
        {
            return result;
        }

        // Only types from this assembly use the fallback. Callers from any other assembly get the
        // null result.
        if (caller.Assembly != ImageLoader.myAssembly)
        {
            return result;
        }

        string realName = GetRealResourceName(source, caller, fileName);

        if (realName != null)
        {
            result = source.GetManifestResourceStream(realName);
        }

        return result;
    }

    /// <summary>
    /// Decrypts a byte.
    /// </summary>
    /// <remarks>
    /// This method should <b>not</b> be changed!
    /// </remarks>
    /// <param name="data">The encrypted data.</param>
    /// <param name="index">The index.</param>
    /// <param name="seed1">The first seed.</param>
    /// <returns>The decrypted value.</returns>
    private static byte GenerateData(byte data, ref byte index, byte seed1)
    {
        // The key mixes the seed with the running index, so each byte depends on its position in
        // the stream. For example, index 1 gives (1 & 1) << 3 = 8 and 1 ^ 8 = 9, so the byte is
        // XORed with seed1 and 9. The byte index wraps after 255.
        data = (byte)(data ^ seed1 ^ (index ^ ((index & 1) << ((2 + index) & 3))));

        index++;

        return data;
    }

    /// <summary>
    /// Decrypts a byte.
    /// </summary>
    /// <remarks>
    /// This method should <b>not</b> be changed!
    /// </remarks>
    /// <param name="data">The encrypted data.</param>
    /// <param name="index">The index.</param>
    /// <param name="seed1">The first seed.</param>
    /// <returns>The decrypted value.</returns>
    private static byte GenerateData(int data, ref byte index, byte seed1)
    {
        // Only the low byte of the int is kept, so ReadByte's -1 at end of stream becomes 0xFF.
        return GenerateData((byte)data, ref index, seed1);
    }

    /// <summary>
    /// Generates a hash from a string.
    /// </summary>
    /// <param name="text">The text to hash.</param>
    /// <returns>A hash code of the generated data.</returns>
    [SuppressMessage("Microsoft.Performance", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.Text.Encoding.Unicode")]
    private static int GetHash(string text)
    {
        // Unicode here is UTF-16, two bytes per character, so "ab" feeds four bytes. For a first
        // byte 0x41: 0x41 + (0x41 << 10) = 0x10441, then 0x10441 ^ 0x411 = 0x10050.
        byte[] bytes = System.Text.Encoding.Unicode.GetBytes(text);
        uint size = 0;

        foreach (byte b in bytes)
        {
            size = size + b;
            size = size + (size << 10);
            size = size ^ (size >> 6);
        }

        // These final shifts spread the last bytes' influence across all bits before the value is
        // reinterpreted as a signed int.
        size = size + (size << 3);
        size = size ^ (size >> 11);
        size = size + (size << 15);

        return (int)size;
    }

    /// <summary>
    /// Generates a hash from a string with the given hashing algorithm.
    /// </summary>
    /// <param name="type">The hashing algorithm.</param>
    /// <param name="text">The text to hash.</param>
    /// <returns>A hash code of the generated data.</returns>
    [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
    private static int GetHash(byte type, string text)
    {
        byte typeCode = type;

        // Only type 1 hashes the text. Any other type returns one fixed value for every input.
        if (typeCode == 1)
        {
            return GetHash(text);
        }

        return 0x13914F;
    }

    /// <summary>
    /// Gets the real name from the .resources file of a resource file.
    /// </summary>
    /// <remarks>
    /// This method should <b>not</b> be changed!
    /// </remarks>
    /// <param name="source">The assembly with the resources.</param>
    /// <param name="caller">The class of the resource owner.</param>
    /// <param name="fileName">The file name.</param>
    /// <returns>Returns the resource name or <c>null</c> if it was not found.</returns>
    private static string GetRealResourceName(Assembly source, Type caller, string fileName)
    {
        if (caller == null || fileName == null)
        {
            return null;
        }

        byte[] data;
        Stream dataStream = ImageLoader.myAssembly.GetManifestResourceStream(ResourceDecoder.GetString(1698602205));

        if (dataStream == null)
        {
            return null;
        }

        try
        {
            string name = caller.FullName;

            if (name == null)
            {
                return null;
            }

            // Nested type names are cut at the first '+', so "Ns.Outer+Inner" is looked up as
            // "Ns.Outer".
            int token = name.IndexOf('+');

            if (token != -1)
            {
                name = name.Substring(0, token);
            }

            data = new byte[6];
            // The five header bytes go into data[1] to data[5], and data[0] is unused.
            dataStream.Read(data, 1, 5);

            byte seed1 = (byte)((data[1] | (18 ^ (data[3] + data[2]))) + (data[2] >> 3) | (data[5] << 2) + (data[3] ^ 56) | (data[1] & ~3) ^ (data[4] << 7));

            string[] names = GetResourceNames(source);

            if (names == null || names.Length == 0)
            {
                return null;
            }

            // The running index starts at 5 to match the five header bytes already consumed. It
            // then advances once per decoded byte.
            byte dataIndex = 5;

            while (true)
            {
                byte dataLo = GenerateData(dataStream.ReadByte(), ref dataIndex, seed1);
                byte dataHi = GenerateData(dataStream.ReadByte(), ref dataIndex, seed1);

                // The length is little-endian. For example, bytes 0x05 and 0x00 give 5.
                short blockLength = (short)(dataLo | (dataHi << 8));

                byte type = GenerateData(dataStream.ReadByte(), ref dataIndex, seed1);

                // Type 2 ends the table. Apart from a match, this is the only way out of the loop.
                if (type == 0x2)
                {
                    // END code
                    break;
                }

                // The length counts the type byte already read, so one is subtracted to get the
                // payload size.
                blockLength--;

                switch (type)
                {
                    case 0x1:
                        {
                            // The payload starts at index 3 so record fields sit at fixed offsets
                            // 3 to 16. For example, a length of 5 leaves 4 payload bytes in a
                            // 7-byte array.
                            int length = blockLength + 3;

                            data = new byte[length];

                            dataStream.Read(data, 3, blockLength);

                            for (uint n = 3; n != length; n++)
                            {
                                data[n] = GenerateData(data[n], ref dataIndex, seed1);
                            }

                            break;
                        }

                    default:
                        {
                            dataStream.Seek(blockLength, SeekOrigin.Current);
                            // Skipped blocks still advance the index by their length, so the bytes
                            // that follow are decoded at the right key position.
                            dataIndex = (byte)(dataIndex + blockLength);
                            break;
                        }
                }

                switch (type)
                {
                    case 0x1:
                        {
                            // A record whose stored name length differs is skipped before any hash
                            // is computed.
                            int typeName = data[15] | (data[13] << 8);

                            if (name.Length != typeName)
                            {
                                break;
                            }

                            byte hashType = data[10];
                            int typeNameHash = GetHash(hashType, name);

                            int hash = data[16] | (data[8] << 8) | (data[12] << 16) | (data[14] << 24);

                            if (typeNameHash != hash)
                            {
                                break;
                            }

                            int fileNameLength = data[3] | (data[4] << 8);
                            byte fileNameHashType = data[6];

                            int fileNameHash = data[5] | (data[7] << 8) | (data[9] << 16) | (data[11] << 24);

                            foreach (string prefix in names)
                            {
                                // A candidate must have a '.' right after the stored base length
                                // and must end with fileName.
                                if (prefix.Length <= fileNameLength || prefix[fileNameLength] != '.' || !prefix.EndsWith(fileName, System.StringComparison.InvariantCulture))
                                {
                                    continue;
                                }

                                string baseName = prefix.Substring(0, fileNameLength);

                                int realFileNameHash = GetHash(fileNameHashType, baseName);

                                // The exact length check rejects extra characters. For example, a
                                // base length of 10 with "a.png" requires a 16-character resource
                                // name.
                                if (realFileNameHash == fileNameHash &&
                                    prefix.Length == fileNameLength + 1 + fileName.Length)
                                {
                                    return prefix;
                                }
                            }

                            break;
                        }
                }
            }

            return null;
        }
        finally
        {
            // The stream is disposed on every path, including the early returns.
            if (dataStream != null)
            {
                dataStream.Dispose();
            }
        }
    }

    /// <summary>
    /// Gets an image.
    /// </summary>
    /// <param name="callerType">The code owner type.</param>
    /// <param name="imageName">Image name.</param>
    /// <returns>Image.</returns>
    internal static Bitmap LoadBitmap(Type callerType, string imageName)
    {
        Stream resultStream = OpenResourceStream(callerType.Module.Assembly, callerType, imageName);

        if (resultStream == null)
        {
            // With no stream found, Bitmap(Type, string) searches the caller type's namespace and
            // throws ArgumentException when the resource is absent.
            return new Bitmap(callerType, imageName);
        }

        Bitmap resultImage;

        using (resultStream)
        {
            // The bitmap keeps reading its source, so it gets an in-memory copy that stays open.
            MemoryStream copy = new MemoryStream();
            resultStream.CopyTo(copy);
            copy.Position = 0;
            resultImage = new Bitmap(copy);
        }

        return resultImage;
    }

    /// <summary>
    /// Gets names of all resources.
    /// </summary>
    /// <param name="source">The assembly with the resources.</param>
    /// <returns>An array of all resource names.</returns>
    internal static string[] GetResourceNames(Assembly source)
    {
        string[] resources = source.GetManifestResourceNames();

        return resources;
    }
}
