/*
 * Appends text entries to a file, each prefixed with the time elapsed since the previous entry was
 * written. `Open` gives null for a blank path or a failed setup, so callers must check for null
 * before logging. Every write error is ignored.
 */
using System;
using System.IO;

internal sealed class TimedFileLogger
{
    private readonly string _path;

    private readonly System.Diagnostics.Stopwatch _stopwatch;

    private TimedFileLogger(string path, bool deleteExisting)
    {
        _path = path;
        _stopwatch = System.Diagnostics.Stopwatch.StartNew();

        if (deleteExisting)
            File.Delete(path);

        // The stopwatch started just before this, so the first entry shows almost no elapsed time.
        WriteEntry("{0} ---------------------STARTING--------------------", new object[] { DateTime.Now });
    }

    internal static TimedFileLogger Open(string path, bool deleteExisting)
    {
        try
        {
            // A failure in the constructor, such as `File.Delete` throwing, gives null instead of
            // an exception.
            return string.IsNullOrWhiteSpace(path) ? null : new TimedFileLogger(path, deleteExisting);
        }
        catch (Exception)
        {
            // If no file can be created, then don't do any diagnostics.
            return null;
        }
    }

    internal void WriteEntry(string format, object[] args)
    {
        // The stopwatch is stopped while writing and reset right after the prefix is written. The
        // `finally` restarts it, so the next prefix measures the time between writes.
        _stopwatch.Stop();

        try
        {
            using (StreamWriter writer = File.AppendText(_path))
            {
                writer.Write("<{0}>: |", _stopwatch.Elapsed);
                _stopwatch.Reset();
                try
                {
                    writer.Write(format, args);
                }
                catch (FormatException ex)
                {
                    // A bad format string still produces a line that records the error and the
                    // format, and `finally` ends every entry with a newline.
                    writer.Write("Invalid format: '{0}' caused by '{1}'", ex.Message, format ?? "[NULL]");
                }
                finally
                {
                    writer.Write(Environment.NewLine);
                }
            }
        }
        catch (Exception)
        {
            // Ignore exceptions.
        }
        finally
        {
            _stopwatch.Start();
        }
    }
}
