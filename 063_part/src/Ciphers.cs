using System;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;

/// <summary>
/// Encrypts or decrypts a run of whole 16-byte blocks.
/// </summary>
internal interface IBlockCipher
{
    void Encrypt(int count, byte[] input, int inputOffset, byte[] output, int outputOffset);

    void Decrypt(int count, byte[] input, int inputOffset, byte[] output, int outputOffset);
}

/// <summary>
/// A 128-bit block cipher with its key.
/// </summary>
internal abstract class CipherContext
{
    private readonly byte[] _key;

    protected CipherContext(byte[] key)
    {
        _key = (byte[])key.Clone();
    }

    internal KeyParameter GetKey()
    {
        return new KeyParameter(_key);
    }

    internal abstract Org.BouncyCastle.Crypto.IBlockCipher CreateEngine();
}

/// <summary>
/// Twofish, the default cipher of the link.
/// </summary>
internal sealed class TwoFishCipher : CipherContext
{
    internal TwoFishCipher(byte[] key)
        : base(key)
    {
    }

    internal override Org.BouncyCastle.Crypto.IBlockCipher CreateEngine()
    {
        return new TwofishEngine();
    }
}

/// <summary>
/// AES with a 128-, 192- or 256-bit key.
/// </summary>
internal sealed class AesCipher : CipherContext
{
    internal AesCipher(byte[] key)
        : base(key)
    {
    }

    internal override Org.BouncyCastle.Crypto.IBlockCipher CreateEngine()
    {
        return new AesEngine();
    }
}

/// <summary>
/// Chains the blocks of one packet (CBC) starting from the packet's 16-byte random prefix.
/// </summary>
internal sealed class CipherModeAdapter : IBlockCipher
{
    private readonly CipherContext _cipher;
    private readonly byte[] _prefix;

    internal CipherModeAdapter(CipherContext cipher, byte[] prefix)
    {
        _cipher = cipher;
        _prefix = new byte[16];
        Buffer.BlockCopy(prefix, 0, _prefix, 0, 16);
    }

    public void Encrypt(int count, byte[] input, int inputOffset, byte[] output, int outputOffset)
    {
        Process(true, count, input, inputOffset, output, outputOffset);
    }

    public void Decrypt(int count, byte[] input, int inputOffset, byte[] output, int outputOffset)
    {
        Process(false, count, input, inputOffset, output, outputOffset);
    }

    private void Process(bool forEncryption, int count, byte[] input, int inputOffset, byte[] output, int outputOffset)
    {
        var mode = new CbcBlockCipher(_cipher.CreateEngine());
        mode.Init(forEncryption, new ParametersWithIV(_cipher.GetKey(), _prefix));
        for (int done = 0; done < count; done += 16)
        {
            mode.ProcessBlock(input, inputOffset + done, output, outputOffset + done);
        }
    }
}
