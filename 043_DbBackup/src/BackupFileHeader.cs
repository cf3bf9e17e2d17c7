/*
 * Holds the fixed-size clear-text header of a backup file as one byte array, laid out as follows:
 * a four-byte prefix, a 6-byte big-endian compressed length, a 6-byte plain length, then the salt
 * and the IV, whose sizes are chosen at construction. Offsets are computed once into (offset,
 * length) pairs, and every property reads or writes a slice of that array. For writing,
 * BackupStream sets Salt and IV and writes Contents, then on Close sets both lengths and rewrites
 * Contents at file offset 0. For reading, it assigns the raw file bytes to Contents.
 */
using System;
using System.Collections.Generic;

namespace DbBackup
{
    /// <summary>Structure class of the backup file header part.</summary>
    /// <remarks>The structure of backup files is as follows:
    /// - Header (In clear text)
    /// - Cipher text (written by <see cref="BackupStream"/>)
    /// - Compressed data (Compressed data by GZIP)
    /// - Database backup data</remarks>
    internal class BackupFileHeader
    {
        /// <summary>
        /// With sizes (16, 16): compressed at 4 (length 6), plain at 10, salt at 16, iv at 32, so
        /// content is 48 bytes. Only the prefix is copied in; every other byte starts at zero.
        /// </summary>
        internal BackupFileHeader(int saltSize, int ivSize)
        {
            compressed = new KeyValuePair<int, int>(headerPrefix.Length, 6);
            plain = new KeyValuePair<int, int>(compressed.Key + compressed.Value, 6);
            salt = new KeyValuePair<int, int>(plain.Key + plain.Value, saltSize);
            iv = new KeyValuePair<int, int>(salt.Key + salt.Value, ivSize);
            content = new byte[iv.Key + iv.Value];
            Buffer.BlockCopy(headerPrefix, 0, content, 0, headerPrefix.Length);
        }

        internal byte[] Contents
        {
            get
            {
                // A copy is returned, so changing the returned array does not alter the header.
                return content.Clone() as byte[];
            }
            set
            {
                // Copies from the prefix length onward, so the stored prefix is kept and the
                // incoming prefix bytes are neither copied nor compared. value must be at least
                // Size bytes long or BlockCopy throws.
                Buffer.BlockCopy(value, headerPrefix.Length, content,
                    headerPrefix.Length, content.Length - headerPrefix.Length);
            }
        }

        internal int Size
        {
            get
            {
                return content.Length;
            }
        }

        internal long Compressed
        {
            get
            {
                return GetLong(compressed);
            }
            set
            {
                SetLong(compressed, value);
            }
        }

        internal long Plain
        {
            get
            {
                return GetLong(plain);
            }
            set
            {
                SetLong(plain, value);
            }
        }

        internal byte[] Salt
        {
            get
            {
                return GetPart(salt);
            }
            set
            {
                SetPart(salt, value);
            }
        }

        internal byte[] IV
        {
            get
            {
                return GetPart(iv);
            }
            set
            {
                SetPart(iv, value);
            }
        }

        private long GetLong(KeyValuePair<int, int> index)
        {
            // Big-endian 48-bit read: the byte at offset 0 is most significant. For example, bytes
            // 00 00 00 01 00 00 give 1 << 16 = 65536.
            return content[index.Key + 5]
                | (long)content[index.Key + 4] << 8
                | (long)content[index.Key + 3] << 16
                | (long)content[index.Key + 2] << 24
                | (long)content[index.Key + 1] << 32
                | (long)content[index.Key + 0] << 40;
        }

        private void SetLong(KeyValuePair<int, int> index, long value)
        {
            // Only the low 48 bits are stored; higher bits are dropped, so values above 2^48-1 or
            // below zero do not round-trip.
            content[index.Key + 5] = (byte)(value >> 0);
            content[index.Key + 4] = (byte)(value >> 8);
            content[index.Key + 3] = (byte)(value >> 16);
            content[index.Key + 2] = (byte)(value >> 24);
            content[index.Key + 1] = (byte)(value >> 32);
            content[index.Key + 0] = (byte)(value >> 40);
        }

        private byte[] GetPart(KeyValuePair<int, int> index)
        {
            var part = new byte[index.Value];
            Buffer.BlockCopy(content, index.Key, part, 0, index.Value);
            return part;
        }

        private void SetPart(KeyValuePair<int, int> index, byte[] value)
        {
            // Copies exactly index.Value bytes: a shorter array throws and extra bytes in a longer
            // one are ignored.
            Buffer.BlockCopy(value, 0, content, index.Key, index.Value);
        }

        /// <summary>
        /// Each pair is (byte offset in content, length in bytes).
        /// </summary>
        private readonly KeyValuePair<int, int> compressed;
        private readonly KeyValuePair<int, int> plain;
        private readonly KeyValuePair<int, int> salt;
        private readonly KeyValuePair<int, int> iv;
        private readonly byte[] content;

        /// <summary>Magic number.</summary>
        private static readonly byte[] headerPrefix = new byte[] {
            (byte)'U',
            (byte)'D',
            (byte)'D',
            0,
        };
    }
}
