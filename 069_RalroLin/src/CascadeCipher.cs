/*
 * Chains several symmetric algorithms behind one SymmetricAlgorithm whose single legal key size is
 * the sum of theirs. The constructor sorts a copy of the list, forces each algorithm to ECB
 * without padding, and fixes the block size to the last algorithm's. CreateEncryptor and
 * CreateDecryptor check the key and IV lengths, then hand the sorted algorithms, key and IV to a
 * CascadeTransform, which does the work in place in the output buffer.
 */
using System;
using System.Security.Cryptography;

internal sealed partial class CascadeCipher : SymmetricAlgorithm
{
	[Serializable]
	private sealed partial class SortComparerCache
	{
		public static Comparison<SymmetricAlgorithm> sortComparison;

		public static readonly SortComparerCache instance = new SortComparerCache();

		public SortComparerCache()
		{
		}
	}

	private sealed partial class CascadeTransform : ICryptoTransform, IDisposable
	{
		private readonly byte[] key;

		private readonly byte[] iv;

		private readonly SymmetricAlgorithm[] algorithms;

		private ICryptoTransform[] transforms;

		private readonly bool encrypting;

		private readonly int blockSize;

		public int InputBlockSize => blockSize;

		public int OutputBlockSize => blockSize;

		public bool CanTransformMultipleBlocks => true;

		public bool CanReuseTransform => true;

		public CascadeTransform(SymmetricAlgorithm[] algorithms, byte[] key, byte[] iv, bool encryption)
		{
			this.key = key;
			this.iv = iv;
			this.algorithms = algorithms;
			encrypting = encryption;
			// BlockSize is in bits, and >> 3 turns it into bytes, e.g. 128 becomes 16.
			blockSize = algorithms[algorithms.Length - 1].BlockSize >> 3;
		}

		public void Dispose()
		{
			if (transforms != null)
			{
				ICryptoTransform[] array = transforms;
				for (int i = 0; i < array.Length; i++)
				{
					ICryptoTransform cryptoTransform = array[i];
					cryptoTransform?.Dispose();
				}
				transforms = null;
			}
		}

		/// <summary>
		/// The result is exactly inputCount bytes, with no padding added or removed, which matches
		/// PaddingMode.None.
		/// </summary>
		public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
		{
			byte[] array = new byte[inputCount];
			TransformBlock(inputBuffer, inputOffset, inputCount, array, 0);
			return array;
		}

		public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			// Input is copied to the output first, and the encrypt or decrypt step receives only
			// the output buffer; the count returned is always inputCount.
			Buffer.BlockCopy(inputBuffer, inputOffset, outputBuffer, outputOffset, inputCount);
			this.bdg();
			if (encrypting)
			{
				this.bdg(outputBuffer, outputOffset, inputCount);
			}
			else
			{
				bdh(outputBuffer, outputOffset, inputCount);
			}
			return inputCount;
		}
	}

	private readonly SymmetricAlgorithm[] algorithms;

	private readonly int ivSize;

	public override byte[] IV
	{
		get
		{
			return base.IV;
		}
		set
		{
			IVValue = (byte[])value.Clone();
		}
	}

	public CascadeCipher(params SymmetricAlgorithm[] algorithms)
	{
		// Array.Clone is shallow: the caller's array keeps its order, but the algorithm objects
		// are shared, so the Mode and Padding changes below also apply to the caller's instances.
		algorithms = (SymmetricAlgorithm[])algorithms.Clone();
		// The comparison delegate is built once from SortComparerCache.instance and kept in the
		// static field, so later constructors reuse it.
		Array.Sort(algorithms, SortComparerCache.sortComparison ?? (SortComparerCache.sortComparison = SortComparerCache.instance.bcz));
		this.algorithms = algorithms;
		int num = 0;
		SymmetricAlgorithm[] array = algorithms;
		foreach (SymmetricAlgorithm symmetricAlgorithm in array)
		{
			num += symmetricAlgorithm.KeySize;
			symmetricAlgorithm.Mode = CipherMode.ECB;
			symmetricAlgorithm.Padding = PaddingMode.None;
		}
		int blockSize = (BlockSizeValue = algorithms[algorithms.Length - 1].BlockSize);
		LegalBlockSizesValue = new KeySizes[1]
		{
			new KeySizes(blockSize, blockSize, 0)
		};
		// Example: algorithms with KeySize 256 and 128 give 384 bits, so CreateTransform then
		// requires a 48-byte key.
		KeySizeValue = num;
		LegalKeySizesValue = new KeySizes[1]
		{
			new KeySizes(num, num, 0)
		};
		// The IV size comes from the first algorithm after sorting, while the block size comes
		// from the last; GetBlockSize returns this IV size, so a 128-bit first block needs a
		// 16-byte IV.
		ivSize = algorithms[0].BlockSize;
		Mode = CipherMode.ECB;
		Padding = PaddingMode.None;
	}

	public int GetBlockSize()
	{
		return ivSize;
	}

	public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
	{
		return CreateTransform(rgbKey, rgbIV, false);
	}

	public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
	{
		return CreateTransform(rgbKey, rgbIV, true);
	}

	private ICryptoTransform CreateTransform(byte[] key, byte[] iv, bool encryption)
	{
		if (key.Length * 8 != KeySize)
		{
			throw new ArgumentException(StringLookup.yq(-1350921594), StringLookup.yq(-1350921554));
		}
		if (iv.Length * 8 != GetBlockSize())
		{
			throw new ArgumentException(StringLookup.yq(-1350921563), StringLookup.yq(-1350921524));
		}
		return new CascadeTransform(algorithms, key, iv, encryption);
	}

	public override void GenerateIV()
	{
		throw new NotSupportedException();
	}

	public override void GenerateKey()
	{
		throw new NotSupportedException();
	}
}
