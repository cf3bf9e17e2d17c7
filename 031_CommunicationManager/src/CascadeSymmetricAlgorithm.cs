/*
 * Chains several symmetric algorithms so they act as one SymmetricAlgorithm. The constructor
 * copies and sorts the algorithms, puts each in ECB mode with no padding, and derives one key size
 * and one block size for the whole chain. CreateEncryptor and CreateDecryptor check the key and IV
 * lengths against those sizes. They then hand the sorted chain, key and IV to a CascadeTransform.
 * That transform copies the input into the output buffer and works on the blocks there, using
 * per-algorithm transforms that EnsureTransforms prepares and Dispose releases.
 */
using System;
using System.Security.Cryptography;
using System.Text;

internal sealed partial class CascadeSymmetricAlgorithm : SymmetricAlgorithm
{
    private readonly SymmetricAlgorithm[] algorithmChain;
    private readonly int firstBlockSize;

    public CascadeSymmetricAlgorithm(params SymmetricAlgorithm[] algorithms)
    {
        // The array is cloned so the sort below does not reorder the caller's array, but the
        // algorithm objects are the same instances, so the Mode and Padding changes made later are
        // visible to the caller.
        algorithms = (SymmetricAlgorithm[])algorithms.Clone();
        // Sorts ascending by BlockSize, and by KeySize when block sizes tie; for a 64-bit-block
        // cipher with a 192-bit key and a 128-bit-block cipher with a 256-bit key, the 64-bit one
        // comes first.
        Array.Sort(algorithms, (leftKey, rightKey) =>
        {
            int blockSizeComparisonResult;
            {
                int leftKeyBlockSize = leftKey.BlockSize;
                int rightKeyBlockSize = rightKey.BlockSize;

                blockSizeComparisonResult = leftKeyBlockSize.CompareTo(rightKeyBlockSize);
            }
            if (blockSizeComparisonResult == 0)
            {
                int leftKeySize = leftKey.KeySize;
                int rightKeySize = rightKey.KeySize;

                return leftKeySize.CompareTo(rightKeySize);
            }

            return blockSizeComparisonResult;
        });

        algorithmChain = algorithms;

        // Size up the keys etc. Make sure they have compatible modes etc.
        int keySize = 0;
        foreach (var algo in algorithms)
        {
            // The cascade key is all component keys together, so its size is their sum; 192 + 256
            // gives 448 bits, which is a 56-byte key.
            keySize += algo.KeySize;

            // Each component is forced to ECB with no padding, so the data length never changes at
            // any stage of the chain.
            algo.Mode = CipherMode.ECB;
            algo.Padding = PaddingMode.None;
        }

        // The block size is the last (greatest) of the block sizes.
        BlockSizeValue = algorithms[algorithms.Length - 1].BlockSize;
        // Only one block size and one key size are legal, and both are fixed by the chain.
        LegalBlockSizesValue = new[] { new KeySizes(BlockSizeValue, BlockSizeValue, 0), };

        KeySizeValue = keySize;
        LegalKeySizesValue = new[] { new KeySizes(keySize, keySize, 0), };

        // The starting algorithm has to match any incoming IV requirements.
        this.firstBlockSize = algorithms[0].BlockSize;

        Mode = CipherMode.ECB;
        Padding = PaddingMode.None;
    }

    /// <summary>
    /// After the sort this is the smallest block size in the chain, and CreateTransform checks the
    /// IV length against it.
    /// </summary>
    public int GetFirstBlockSize() { return this.firstBlockSize; }

    public override byte[] IV
    {
        get { return base.IV; }
        // The setter stores a copy without checking its length; the getter goes through the base
        // class, which calls GenerateIV when no IV is set, and GenerateIV throws here.
        set { this.IVValue = (byte[])value.Clone(); }
    }

    public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV) { return this.CreateTransform(rgbKey, rgbIV, false); }
    public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV) { return this.CreateTransform(rgbKey, rgbIV, true); }

    private ICryptoTransform CreateTransform(byte[] rgbKey, byte[] rgbIV, bool encrypt)
    {
        // The key length in bits must equal the summed key size exactly, for example 56 bytes for
        // 448 bits.
        if (rgbKey.Length * 8 != this.KeySize)
            { throw new ArgumentException(StringLookup.GetString(282941325), StringLookup.GetString(282941349)); }
        // The IV must be exactly one block of the first algorithm, for example 8 bytes when that
        // block is 64 bits.
        if (rgbIV.Length * 8 != this.GetFirstBlockSize())
            { throw new ArgumentException(StringLookup.GetString(282941358), StringLookup.GetString(282941383)); }

        // The transform receives the shared chain and the caller's key and IV arrays as they are.
        return new CascadeTransform(this.algorithmChain, rgbKey, rgbIV, encrypt);
    }

    private sealed partial class CascadeTransform : ICryptoTransform
    {
        private readonly byte[] key;
        private readonly byte[] iv;
        private readonly SymmetricAlgorithm[] algorithms;
        /// <summary>
        /// Not readonly because Dispose sets it back to null after disposing the entries.
        /// </summary>
        private ICryptoTransform[] transforms;
        private readonly bool encrypting;
        private readonly int blockSize;

        public CascadeTransform(SymmetricAlgorithm[] algos, byte[] key, byte[] iv, bool encrypt)
        {
            this.key = key;
            this.iv = iv;
            this.algorithms = algos;
            this.encrypting = encrypt;
            // Block size in bytes comes from the last, largest algorithm; a 128-bit block gives 16
            // bytes for both input and output.
            this.blockSize = algos[algos.Length - 1].BlockSize / 8;
        }

        public int InputBlockSize { get { return this.blockSize; } }
        public int OutputBlockSize { get { return this.blockSize; } }
        public bool CanTransformMultipleBlocks { get { return true; } }
        public bool CanReuseTransform { get { return true; } }

        /// <summary>
        /// Calling Dispose twice does nothing the second time, because the array is null by then.
        /// </summary>
        public void Dispose()
        {
            // Dispose any transformers.
            if (this.transforms != null)
            {
                foreach (var t in this.transforms)
                {
                    if (t != null)
                        { t.Dispose(); }
                }

                this.transforms = null;
            }
        }

        /// <summary>
        /// No padding is added or removed, so the result has exactly count bytes; 32 input bytes
        /// give a 32-byte array.
        /// </summary>
        public byte[] TransformFinalBlock(byte[] input, int offset, int count)
        {
            byte[] output = new byte[count];
            this.TransformBlock(input, offset, count, output, 0);
            return output;
        }

        /// <summary>
        /// Because the data is copied first and then transformed in place, the output buffer must
        /// hold inputCount bytes from outputOffset, and the return value is always inputCount.
        /// </summary>
        public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
        {
            // Input data is copied into the output buffer and transformed there.

            System.Buffer.BlockCopy(inputBuffer, inputOffset, outputBuffer, outputOffset, inputCount);

            this.EnsureTransforms();

            if (this.encrypting)
            {
                this.EncryptBlocks(outputBuffer, outputOffset, inputCount);
            }
            else
            {
                DecryptBlocks(outputBuffer, outputOffset, inputCount);
            }

            return inputCount;
        }
    }

    /// <summary>
    /// The cascade cannot make its own IV or key; callers must pass both to CreateEncryptor or
    /// CreateDecryptor.
    /// </summary>
    public override void GenerateIV() { throw new NotSupportedException(); }
    public override void GenerateKey() { throw new NotSupportedException(); }
}
