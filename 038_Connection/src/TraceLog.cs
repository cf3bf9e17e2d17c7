/*
 * Appends lines to a text file, each prefixed with the time elapsed since the previous entry.
 * Create returns null for a blank path or when construction throws. The constructor writes the
 * first entry with the current time.
 */
using System;
using System.Diagnostics;
using System.IO;

internal sealed class TraceLog
{
    private readonly string path;
    private readonly Stopwatch stopwatch;
    private TraceLog(string path, bool reset)
    {
        this.path = path;
        this.stopwatch = Stopwatch.StartNew();
        if (reset)
        {
            // With reset the old file is removed so the log starts empty; if this throws, Create
            // returns null.
            File.Delete(path);
        }
        this.WriteEntry(StringResolver.Lookup(1061049213), new object[] { DateTime.Now });
    }
    internal static TraceLog Create(string path, bool reset)
    {
        try
        {
            return string.IsNullOrWhiteSpace(path) ? null : new TraceLog(path, reset);
        }
        catch (Exception)
        {
            return null;
        }
    }
    internal void WriteEntry(string format, object[] args)
    {
        // Stopped during the write so writing time is not counted; the next entry's elapsed time
        // starts from the end of this write.
        this.stopwatch.Stop();
        try
        {
            using (StreamWriter writer = File.AppendText(this.path))
            {
                writer.Write(StringResolver.Lookup(1061049192), this.stopwatch.Elapsed);
                // The stopwatch is reset only after the file opens, so if opening fails the
                // elapsed time carries into the next entry.
                this.stopwatch.Reset();
                try
                {
                    try
                    {
                        writer.Write(format, args);
                    }
                    catch (FormatException ex)
                    {
                        // On a format error, writes the exception message and the format string
                        // instead of the entry.
                        writer.Write(StringResolver.Lookup(1061049178), ex.Message, format ?? StringResolver.Lookup(1061049160));
                    }
                }
                finally
                {
                    // Each entry ends with a newline even when formatting failed.
                    writer.Write(Environment.NewLine);
                }
            }
        }
        catch (Exception)
        {
        }
        finally
        {
            // Other errors while writing are swallowed, and timing resumes either way.
            this.stopwatch.Start();
        }
    }
}
