/*
 * Declares one operation that writes titled config items with subtitle and footer to a
 * caller-supplied stream.
 */
using System.Collections.Generic;
using System.IO;

internal interface IReportExporter
{
  void Export(Stream output, string title, string subtitle, string footer, IEnumerable<ConfigItem> items);
}
