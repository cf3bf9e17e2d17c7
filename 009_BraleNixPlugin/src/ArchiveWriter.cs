using System;
using UdPluginApi.Utilities;
using ZalvaRel.Tools;

/// <summary>
/// Writes configuration data to temporary files, combines and compresses them.
/// </summary>
internal sealed class ArchiveWriter : IHandlerRegistry
{
    private readonly IUdFailureLog _log;

    /// <summary>
    /// Initializes a new instance of the <see cref="ArchiveWriter"/> class.
    /// </summary>
    /// <param name="log">The log to report failures to.</param>
    internal ArchiveWriter(IUdFailureLog log)
    {
        this._log = log;
    }

    /// <summary>
    /// Writes the configuration data of a device to two temporary files.
    /// </summary>
    /// <param name="path">The directory containing the temporary files.</param>
    /// <param name="device">The device whose configuration data to write.</param>
    /// <exception cref="System.IO.IOException">An I/O error occurred while writing the files.</exception>
    void IHandlerRegistry.RegisterHandler(string path, Device device)
    {
        // Both files are created fresh in the given directory, replacing earlier files of the same
        // name.
        using (System.IO.FileStream stream = System.IO.File.Create(System.IO.Path.Combine(path, StringDecoder.Decode(-721629428))))
        {
            device[0][0].agf(stream);
        }

        using (System.IO.FileStream stream = System.IO.File.Create(System.IO.Path.Combine(path, StringDecoder.Decode(-721629383))))
        {
            device[1][0].agf(stream);
        }
    }

    /// <summary>
    /// Combines the two temporary files, compresses the result and passes it with the lengths of both files to a callback.
    /// </summary>
    /// <param name="path">The directory containing the temporary files.</param>
    /// <param name="upload">The callback receiving the length of the first file, the length of the second file and the compressed data.</param>
    /// <exception cref="System.IO.IOException">An I/O error occurred while reading or writing the files.</exception>
    void IHandlerRegistry.RegisterHandler(string path, Action<int, int, byte[]> upload)
    {
        int firstLength;
        int secondLength;
        // The combined file is the first file followed directly by the second; the two lengths
        // passed on let the receiver split them again.
        var combinedPath = System.IO.Path.Combine(path, StringDecoder.Decode(-721629404));

        using (var top = System.IO.File.Create(combinedPath))
        {
            using (var first = System.IO.File.OpenRead(System.IO.Path.Combine(path, StringDecoder.Decode(-721629428))))
            {
                // Lengths above int.MaxValue are capped, so a larger file would give a wrong
                // split.
                firstLength = (int)Math.Min(first.Length, int.MaxValue);
                first.CopyTo(top);
            }

            using (var second = System.IO.File.OpenRead(System.IO.Path.Combine(path, StringDecoder.Decode(-721629383))))
            {
                secondLength = (int)Math.Min(second.Length, int.MaxValue);
                second.CopyTo(top);
            }
        }

        var compressedPath = System.IO.Path.Combine(path, StringDecoder.Decode(-721629359));
        // The compressed file is written completely and closed before it is read back.
        using (var target = System.IO.File.Create(compressedPath))
        {
            using (var source = System.IO.File.OpenRead(combinedPath))
            {
                new UdXz(this._log, StringDecoder.Decode(-721629373)).Execute(source, target);
            }
        }

        using (var buffer = new System.IO.MemoryStream())
        {
            using (var compressed = System.IO.File.OpenRead(compressedPath))
            {
                compressed.CopyTo(buffer);
                // The callback runs while the compressed file is still open for reading.
                upload(firstLength, secondLength, buffer.ToArray());
            }
        }
    }

    /// <summary>
    /// Removes the temporary files.
    /// </summary>
    /// <param name="path">The directory containing the temporary files.</param>
    void IHandlerRegistry.RegisterHandler(string path)
    {
        // Delete does not fail for a missing file, so cleanup works after any stage; a file that
        // is still open causes an IOException.
        System.IO.File.Delete(System.IO.Path.Combine(path, StringDecoder.Decode(-721629305)));
        System.IO.File.Delete(System.IO.Path.Combine(path, StringDecoder.Decode(-721629428)));
        System.IO.File.Delete(System.IO.Path.Combine(path, StringDecoder.Decode(-721629383)));
        System.IO.File.Delete(System.IO.Path.Combine(path, StringDecoder.Decode(-721629404)));
        System.IO.File.Delete(System.IO.Path.Combine(path, StringDecoder.Decode(-721629359)));
    }
}
