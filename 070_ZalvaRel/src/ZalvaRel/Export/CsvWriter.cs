using System;
using System.IO;
using System.Linq;

namespace ZalvaRel.Export
{
  /// <summary>
  /// Writes comma separated lines; a field holding a comma, a quote or a line break is quoted.
  /// </summary>
  public sealed class CsvWriter : IDisposable
  {
    private readonly TextWriter writer;
    private readonly int columns;
    private readonly bool leaveOpen;

    public CsvWriter(TextWriter writer) : this(writer, 0, false)
    {
    }

    /// <summary>
    /// With a column count, shorter lines are filled with empty fields up to it.
    /// </summary>
    public CsvWriter(TextWriter writer, int columns, bool leaveOpen)
    {
      this.writer = writer;
      this.columns = columns;
      this.leaveOpen = leaveOpen;
    }

    public void Write(string value)
    {
      Write(new[] { value });
    }

    public void Write(string[] values)
    {
      var fields = values.Select(Quote).ToList();
      while (fields.Count < columns)
        fields.Add(string.Empty);
      writer.WriteLine(string.Join(",", fields));
    }

    private static string Quote(string value)
    {
      if (value == null)
        return string.Empty;
      return value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) >= 0
        ? "\"" + value.Replace("\"", "\"\"") + "\""
        : value;
    }

    public void Dispose()
    {
      writer.Flush();
      if (!leaveOpen)
        writer.Dispose();
    }
  }
}
