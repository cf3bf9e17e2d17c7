/*
 * Applies a byte-for-byte substitution as an ICryptoTransform. The table is built once in the
 * constructor, and each input byte value indexes it to pick the replacement. Both block methods go
 * through Transform, so the output is always as long as the input.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using UdPluginApi.Utilities;

/// <summary>
/// Scrambles data by replacing each byte with its entry in a substitution table.
/// </summary>
internal sealed partial class ScramblerTransform : IUdScrambler, ICryptoTransform
{
    /// <summary>
    /// Substitution table, indexed by the input byte.
    /// </summary>
    private readonly byte[] substitutionTable;

    /// <summary>
    /// Initializes a new instance of the <see cref="ScramblerTransform"/> class.
    /// </summary>
    private ScramblerTransform()
    {
        // The table is readonly after construction, so Transform only reads it.
        this.substitutionTable = BuildSubstitutionTable();
    }

    /// <inheritdoc />
    void IDisposable.Dispose()
    {
    }

    /// <inheritdoc />
    ICryptoTransform IUdScrambler.CreateDecryptor()
    {
        return this;
    }

    /// <inheritdoc />
    ICryptoTransform IUdScrambler.CreateEncryptor()
    {
        // The encryptor and the decryptor are this same object, so both directions apply the same
        // table.
        return this;
    }

    /// <inheritdoc />
    int ICryptoTransform.InputBlockSize
    {
        get { return 1; }
    }

    /// <inheritdoc />
    int ICryptoTransform.OutputBlockSize
    {
        get { return 1; }
    }

    /// <inheritdoc />
    bool ICryptoTransform.CanTransformMultipleBlocks
    {
        // With one-byte blocks, any count is a whole number of blocks, so callers may pass any
        // length in a single call.
        get { return true; }
    }

    /// <inheritdoc />
    bool ICryptoTransform.CanReuseTransform
    {
        get { return true; }
    }

    /// <inheritdoc />
    int ICryptoTransform.TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
    {
        this.Transform(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
        // Each input byte yields one output byte, so the number of bytes written equals
        // inputCount.
        return inputCount;
    }

    /// <inheritdoc />
    byte[] ICryptoTransform.TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
    {
        // The array is sized exactly to inputCount; a count of 0 gives an empty array.
        byte[] output = new byte[inputCount];
        this.Transform(inputBuffer, inputOffset, inputCount, output, 0);
        return output;
    }

    /// <summary>
    /// Substitutes the given range of input bytes into the output buffer.
    /// </summary>
    /// <param name="inputBuffer">Input data.</param>
    /// <param name="inputOffset">Offset of the first input byte.</param>
    /// <param name="inputCount">Number of bytes to transform.</param>
    /// <param name="outputBuffer">Output data.</param>
    /// <param name="outputOffset">Offset of the first output byte.</param>
    private void Transform(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
    {
        for (int i = 0; i < inputCount; i++)
        {
            // The byte value is the index: input 7 writes substitutionTable[7]. If the table has
            // fewer than 256 entries, higher bytes throw IndexOutOfRangeException.
            outputBuffer[outputOffset + i] = this.substitutionTable[inputBuffer[inputOffset + i]];
        }
    }

    /// <summary>
    /// Builds the substitution table from its space separated text form.
    /// </summary>
    /// <returns>The substitution table.</returns>
    private static byte[] BuildSubstitutionTable()
    {
        // The text is split on single spaces and parsed in order, so entry n replaces byte value
        // n.
        return StringLookup.Get(-1350917120).Split(' ').Select<string, byte>(ParseTableEntry).ToArray();
    }

    private static byte ParseTableEntry(string entry)
    {
        // Parsing with the invariant culture does not depend on locale; an entry above 255 throws
        // OverflowException, and a non-numeric entry throws FormatException.
        return byte.Parse(entry, System.Globalization.CultureInfo.InvariantCulture);
    }
}
