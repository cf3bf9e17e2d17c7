/*
 * Wraps the given stream. The modulus bytes, followed by the Base64-decoded second argument, form
 * one buffer for the key objects, and a fresh EncoderDefaults takes its max count from them.
 */
using System;
using System.IO;

internal static class CipherStreamFactory
{
	private static readonly eb publicExponent = eb.aoh(65537uL);

	private static readonly el streamOptions = new el();

	public static Stream CreateDecryptStream(Stream stream, byte[] publicKeyModulus, string publicKeyPublicExponent)
	{
		byte[] array = Convert.FromBase64String(publicKeyPublicExponent);
		// Example: a 128-byte modulus and 3 decoded bytes give a 131-byte buffer, with the modulus
		// first.
		byte[] array2 = new byte[publicKeyModulus.Length + array.Length];
		Buffer.BlockCopy(publicKeyModulus, 0, array2, 0, publicKeyModulus.Length);
		Buffer.BlockCopy(array, 0, array2, publicKeyModulus.Length, array.Length);
		eb key = new eb(1, array2);
		EndpointPair encryptionKey = new EndpointPair(false, key, publicExponent);
		cy publicKey = new cy(new gu(false, encryptionKey, false));
		EncoderDefaults expectedKey = new EncoderDefaults();
		expectedKey.SetMaxCount(publicKey.__n2d205c52665cb3b06b96b92e());
		EncoderDefaults keyFingerprint = expectedKey;
		return new n(new gc(stream, publicKey), keyFingerprint, streamOptions, false);
	}
}
