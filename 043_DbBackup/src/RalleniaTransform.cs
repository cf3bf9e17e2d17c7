using System;
using System.Security.Cryptography;

namespace DbBackup
{
    /// <summary>
    /// Counter (RALLENIA) mode encryption/decryption using a symmetric block algorithm.
    /// It works as a stream cipher, so the data does not need to be padded to the block size.
    /// </summary>
    /// <remarks>
    /// The counter is encrypted for each block and the result is combined with the data (exclusive or).
    /// The counter is initialized from the initialization vector and incremented per block.
    /// </remarks>
    internal class RalleniaTransform : ICryptoTransform
    {
        /// <summary>Algorithm class.</summary>
        private readonly SymmetricAlgorithm algorithm;
        /// <summary>Block encryptor.</summary>
        private readonly ICryptoTransform transform;
        /// <summary>Block size.</summary>
        private readonly int blockSize;
        /// <summary>Counters.</summary>
        private readonly byte[] counter;
        /// <summary>Keystream block.</summary>
        private readonly byte[] key;

        /// <summary>Constructs an instance.</summary>
        /// <param name="algorithm">Symmetric algorithm.</param>
        internal RalleniaTransform(SymmetricAlgorithm algorithm)
        {
            this.algorithm = algorithm;
            transform = algorithm.CreateEncryptor();

            // Make a pseudo initialization vector block size.
            blockSize = algorithm.IV.Length;
            // The counter starts as a copy of the IV. The IV array itself is never changed, so the
            // header keeps the starting value.
            counter = new byte[blockSize];
            key = new byte[blockSize];
            Buffer.BlockCopy(algorithm.IV, 0, counter, 0, blockSize);
        }

        /// <summary>Block size of input.</summary>
        int ICryptoTransform.InputBlockSize
        {
            get
            {
                return blockSize;
            }
        }

        /// <summary>Output block size.</summary>
        int ICryptoTransform.OutputBlockSize
        {
            get
            {
                return blockSize;
            }
        }

        bool ICryptoTransform.CanTransformMultipleBlocks
        {
            get
            {
                return true;
            }
        }

        bool ICryptoTransform.CanReuseTransform
        {
            get
            {
                // Returns false because the counter keeps advancing; reusing this instance for
                // another stream would continue the same keystream instead of restarting it.
                return false;
            }
        }

        /// <summary>Resource disposal.</summary>
        void IDisposable.Dispose()
        {
            transform.Dispose();
            algorithm.Dispose();
        }

        /// <summary>Block encryption.</summary>
        /// <param name="inputBuffer">Plaintext buffer.</param>
        /// <param name="inputOffset">Offset to read from the plain text buffer.</param>
        /// <param name="inputCount">The length of the plain text to be processed.</param>
        /// <param name="outputBuffer">Ciphertext buffer.</param>
        /// <param name="outputOffset">Offset to write ciphertext buffer.</param>
        /// <returns>The length converted to ciphertext.</returns>
        /// <remarks>The input must be a multiple of the block size.</remarks>
        int ICryptoTransform.TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount,
            byte[] outputBuffer, int outputOffset)
        {
            // Any bytes beyond whole blocks are not processed, yet inputCount is still returned.
            // CryptoStream only passes whole blocks here and routes the remainder through
            // TransformFinalBlock.
            var blocks = inputCount / blockSize;
            while (blocks-- > 0)
            {
                PrepareNextKey();
                // converted counter value
                for (var i = 0; i < blockSize; i++)
                {
                    // encryption plaintext
                    var plainText = inputBuffer[inputOffset++];
                    // keystream
                    var keyStream = key[i];

                    // encryption processing
                    var cipherText = (byte)(plainText ^ keyStream);
                    outputBuffer[outputOffset++] = cipherText;
                }
            }
            return inputCount;
        }

        /// <summary>Encrypts the last block.</summary>
        /// <param name="inputBuffer">Plaintext buffer.</param>
        /// <param name="inputOffset">Offset to read from the plain text buffer.</param>
        /// <param name="inputCount">Plaintext length to be processed.</param>
        /// <returns>Converted ciphertext byte array.</returns>
        byte[] ICryptoTransform.TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
        {
            // The output has exactly the input length, and the final partial block takes only as
            // many keystream bytes as it needs. For example, 37 bytes give two full blocks plus 5
            // bytes.
            var buffer = new byte[inputCount];
            var outputOffset = 0;
            var blocks = inputCount / blockSize;
            while (blocks-- > 0)
            {
                PrepareNextKey();
                // Converted counter value
                for (var i = 0; i < blockSize; i++)
                {
                    buffer[outputOffset++] = (byte)(inputBuffer[inputOffset++] ^ key[i]);
                }
            }
            // remaining partial block
            var finish = inputCount % blockSize;
            if (finish > 0)
            {
                PrepareNextKey();

                // Converted counter value
                for (var i = 0; i < finish; i++)
                {
                    buffer[outputOffset++] = (byte)(inputBuffer[inputOffset++] ^ key[i]);
                }
            }
            return buffer;

        }

        /// <summary>Prepares the next mask data.
        /// The counter is updated simultaneously.</summary>
        private void PrepareNextKey()
        {
            // Generates mask data in the counter value and copies it to the internal structure.
            transform.TransformBlock(counter, 0, blockSize, key, 0);

            // Performs sequential addition by increment of the counter value.
            // Perform addition in blockSize with byte width.
            for (var i = blockSize - 1; i >= 0; i--)
            {
                counter[i]++;
                // Since carry occurs at a byte width overflow, the value becomes "0" and the addition is repeated on the upper byte.
                if (counter[i] != 0)
                {
                    break;
                }
            }
        }
    }
}
