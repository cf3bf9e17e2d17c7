// The diagnostic writers NamedPipeChannel logs to (information, errors, closing), which no part
// declares: each writes to the trace listeners.
using System.Diagnostics;
using System.IO;
using System.Text;

internal static class Diagnostics2
{
    private static readonly TextWriter writer = new TraceTextWriter();

    internal static TextWriter abf()
    {
        return writer;
    }

    internal static TextWriter abg()
    {
        return writer;
    }

    internal static TextWriter abh()
    {
        return writer;
    }

    private sealed class TraceTextWriter : TextWriter
    {
        public override Encoding Encoding => Encoding.UTF8;

        public override void Write(char value)
        {
            Trace.Write(value);
        }

        public override void WriteLine(string value)
        {
            Trace.WriteLine(value);
        }
    }
}
