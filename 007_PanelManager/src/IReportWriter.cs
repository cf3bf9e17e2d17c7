/*
 * Contract for writing a captioned report of LogRecords, with a header and footer, to a stream.
 */
using System.Collections.Generic;
using System.IO;

internal interface IReportWriter
{
    void WriteReport(Stream output, string caption, string header, string footer, IEnumerable<LogRecord> records);
}
