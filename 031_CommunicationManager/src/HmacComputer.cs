/*
 * Computes keyed HMAC digests with a Sha1Hasher. Initialize must run first: it builds the padded
 * key, XORs it with 0x36 and 0x5C (54 and 92) and saves hasher states after absorbing each pad.
 * Append feeds message bytes into the inner hash. ComputeHash finishes the inner and outer hashes,
 * then rewinds to the saved inner state so the next message can follow without re-keying.
 */
using System;
using System.Security.Cryptography;

internal sealed class HmacComputer {
    private readonly Sha1Hasher hasher = new Sha1Hasher ();
    private readonly int hashSize;
    private readonly int blockSize;
    private readonly byte[] innerPad;
    private readonly byte[] outerPad;
    private Sha1Hasher innerState;
    private Sha1Hasher outerState;

    public HmacComputer () {
        hashSize = hasher.GetHashSize ();
        blockSize = hasher.GetBlockSize ();
        innerPad = new byte[blockSize];
        // The extra hashSize bytes after the block hold the inner digest while ComputeHash runs.
        outerPad = new byte[blockSize + hashSize];
    }

    public void Initialize (byte[] key) {
        hasher.Reset ();
        int length = key.Length;
        // A key longer than a block is replaced by its hash. With a 64-byte block, a 100-byte key
        // becomes hashSize bytes, and the rest of the block is zero-filled below.
        if ( length > blockSize ) {
            hasher.UpdateRange (key, 0, length);
            hasher.FinalizeHash (innerPad, 0);
            length = hashSize;
        } else {
            Array.Copy (key, 0, innerPad, 0, length);
        }
        Array.Clear (innerPad, length, blockSize - length);
        Array.Copy (innerPad, 0, outerPad, 0, blockSize);
        XorBytes (innerPad, blockSize, 54);
        XorBytes (outerPad, blockSize, 92);
        outerState = hasher.Clone ();
        outerState.UpdateRange (outerPad, 0, blockSize);
        hasher.UpdateRange (innerPad, 0, innerPad.Length);
        innerState = hasher.Clone ();
    }

    public int HashSize () {
        return hashSize;
    }

    public void Append (byte[] data, int offset, int count) {
        hasher.UpdateRange (data, offset, count);
    }

    public int ComputeHash (byte[] output, int offset) {
        hasher.FinalizeHash (outerPad, blockSize);
        hasher.CopyFrom (outerState);
        hasher.UpdateRange (outerPad, blockSize, hasher.GetHashSize ());
        int written = hasher.FinalizeHash (output, offset);
        Array.Clear (outerPad, blockSize, hashSize);
        hasher.CopyFrom (innerState);
        return written;
    }

    private static void XorBytes (byte[] buffer, int length, byte mask) {
        for ( int i = 0;i < length;i++ ) {
            buffer[i] ^= mask;
        }
    }
}
