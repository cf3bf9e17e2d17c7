/*
 * Checks a signature against bytes derived from a value and a seed. VerifySignature makes sure the
 * shared key material has been built, asks HashHelper.DeriveKey for the expected bytes using that
 * material, and compares them with AreEqual. The material is built once, lazily, from Modulus and
 * the exponent 65537.
 */
using System.Threading;

internal static class SignatureVerifier
{
    private static ResourceScope _digest;

    private static bool _initialized;

    private static readonly RsaNumber PublicExponent = RsaNumber.FromUInt64(65537UL);

    private static readonly byte[] Modulus = GetModulus();

    private static readonly object SyncRoot = new object();

    private static void EnsureInitialized()
    {
        // Double-checked: the second test under the lock stops two threads from both building
        // _digest.
        if (_initialized) return;
        object syncRoot = SyncRoot;
        Monitor.Enter(syncRoot);
        try
        {
            if (_initialized) return;
            var modulus = new RsaNumber(1, Modulus);
            var keyPair = new EndpointPair(false, modulus, PublicExponent);
            _digest = new ResourceScope(true, keyPair, false);
            _initialized = true;
        }
        finally
        {
            Monitor.Exit(syncRoot);
        }
    }

    private static byte[] GetModulus()
    {
        return null;
    }

    public static bool VerifySignature(object value, byte[] signature,
                                       ulong seed)
    {
        // A null signature or value fails without touching the key material.
        if (signature == null) return false;
        if (value == null) return false;
        EnsureInitialized();
        byte[] expected = HashHelper.DeriveKey(value, seed, _digest);
        return AreEqual(signature, expected);
    }

    /// <summary>
    /// Different lengths never match. Otherwise every byte is compared, so the time taken doesn't
    /// tell where the first difference lies.
    /// </summary>
    private static bool AreEqual(byte[] first, byte[] second)
    {
        if (first.Length != second.Length)
        {
            return false;
        }

        int difference = 0;
        for (int i = 0; i < first.Length; i++)
        {
            difference |= first[i] ^ second[i];
        }

        return difference == 0;
    }
}
