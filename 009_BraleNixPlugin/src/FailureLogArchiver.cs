using System;
using System.IO;
using UdPluginApi.Utilities;
using ZalvaRel.Tools;
using static BraleNix.Utilities.FileExtractor;

/// Class <see cref="FailureLogArchiver"/> contains methods for compressing and uncompressing backups.
internal sealed class FailureLogArchiver : IHandlerRegistry
{
    private readonly IUdFailureLog _failureLog;

    /// Initializes a new instance of the <see cref="FailureLogArchiver"/> class.
    internal FailureLogArchiver(IUdFailureLog failureLog)
    {
        this._failureLog = failureLog;
    }

    /// This method compresses all backups data to one file.
    /// <param name="contentDir">Directory with individual backups.</param>
    /// <param name="output">Data which will be written to the outgoing file.</param>
    void IHandlerRegistry.RegisterHandler(string contentDir, Device output)
    {
        // Writes the packed backup as the single content archive in the directory; an existing
        // file of that name is overwritten.
        using (var main = File.Create(Path.Combine(contentDir, ContentXzFileName)))
        {
            // Only the first entry of the first item in the output is written to the archive.
            output[0][0].WriteToStream(main);
        }
    }

    /// This method uncompresses backup.
    /// <param name="contentDir">Directory with packaged data.</param>
    /// <param name="onStreamCreated">Action which will be performed after data stream is created.</param>
    void IHandlerRegistry.RegisterHandler(string contentDir, Action<int, int, byte[]> onStreamCreated)
    {
        // Unpacking always goes through a file on disk, and the cleanup handler deletes that same
        // file afterwards.
        var contentXzFileName = Path.Combine(contentDir, ContentXzFileName);
        var contentFileName = Path.Combine(contentDir, ContentFileName);
        int outStreamLength;
        using (var contentFile = File.Create(contentFileName))
        {
            using (var contentXzFile = File.OpenRead(contentXzFileName))
            {
                // The length starts as the compressed file size, capped at int.MaxValue; it is
                // replaced by the unpacked size before the callback runs.
                outStreamLength = (int)Math.Min(contentXzFile.Length, int.MaxValue);
                new UdXz(this._failureLog, "Xz2PackagingCompression").Execute(contentXzFile, contentFile);
            }
        }
        // The unpacked file is reopened after its write stream is closed, so the whole
        // decompressed output gets read.
        using (var outStream = new MemoryStream())
        {
            using(var contentFile = File.OpenRead(contentFileName))
            {
                contentFile.CopyTo(outStream);
                outStreamLength = (int)Math.Min(outStream.Length, int.MaxValue);
                // The callback gets offset 0, the unpacked length and the full unpacked bytes as
                // one array.
                onStreamCreated(0, outStreamLength, outStream.ToArray());
            }
        }
    }

    /// This method removes all temporary files created with Uncompress.
    /// <param name="contentDir">Path to directory which contains files which will be removed.</param>
    void IHandlerRegistry.RegisterHandler(string contentDir)
    {
        // Removes every temporary file the unpack handler may leave; File.Delete does not throw
        // when a file is absent.
        File.Delete(Path.Combine(contentDir, UncompressedContentFileName));
        File.Delete(Path.Combine(contentDir, ContentXzFileName));
        File.Delete(Path.Combine(contentDir, ContentFileName));
        File.Delete(Path.Combine(contentDir, CompressionType));
    }
}
