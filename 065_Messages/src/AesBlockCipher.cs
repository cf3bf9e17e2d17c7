/*
 * Wraps a Rijndael cipher in ECB mode with no padding as an IFrameCodec that transforms exactly
 * one cipher block in place at the start of a buffer: SetHeader encrypts that block and ApplyMask
 * decrypts it. The key array's length sets the key size, so only lengths the cipher accepts work.
 * Both transforms are created once in the constructor and reused on every call.
 */
using System;
using System.Security.Cryptography;

using Ace;

internal sealed class AesBlockCipher: IFrameCodec, IDisposable {
	private readonly RijndaelManaged cipher;
	private readonly ICryptoTransform encryptor;
	private readonly ICryptoTransform decryptor;

	public AesBlockCipher(byte[] passpharse) {
		cipher = new RijndaelManaged();
		cipher.KeySize = passpharse.Length * 8;
		cipher.Key = passpharse;
		cipher.Padding = PaddingMode.None;
		cipher.Mode = CipherMode.ECB;
		encryptor = cipher.CreateEncryptor();
		decryptor = cipher.CreateDecryptor();
	}

	~AesBlockCipher() {
		Dispose(false);
	}

	int IFrameCodec.GetLength() {
		return cipher.BlockSize / 8;
	}

	void IFrameCodec.SetHeader(byte[] buffer) {
		encryptor.TransformBlock(buffer, 0, cipher.BlockSize / 8, buffer, 0);
	}

	void IFrameCodec.ApplyMask(byte[] buffer) {
		decryptor.TransformBlock(buffer, 0, cipher.BlockSize / 8, buffer, 0);
	}

	public void Dispose() {
		Dispose(true);

		System.GC.SuppressFinalize(this);
	}

	private void Dispose(bool disposing) {
		if (disposing) cipher.Dispose();
	}
}
