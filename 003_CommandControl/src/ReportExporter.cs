/*
 * Produces diagnostics output as XML and turns report XML into XHTML. RunDiagnosticsReport lets
 * the diagnostics source write into an in-memory XmlWriter and pushes the accumulated bytes to a
 * file handler at progress checkpoints. The rendering methods share one pipeline: an XmlWriter
 * callback fills a byte array, GetTransform supplies a compiled XSLT cached per stylesheet key,
 * and ApplyTransform runs it. XHtmlTranslator then translates and indents the result.
 * RenderReportBytes returns those bytes, MergeIntoHtml merges them into an Html object, and
 * ExportReport saves them through a file dialog.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Xsl;
using BraleNix.Config;
using BraleNix.Utilities;
using UdPluginApi;
using UdPluginApi.Events;
using UdPluginApi.Utilities;
using ZalvaRel.Extensions;
using ZalvaRel.Html;

internal static class ReportExporter
{
	/// <summary>
	/// Shared by all callers and guarded by a lock in GetTransform; entries are never removed, so
	/// each stylesheet is compiled at most once per process.
	/// </summary>
	private static readonly IDictionary<string, XslCompiledTransform> transformCache = new Dictionary<string, XslCompiledTransform>();

	internal static void RunDiagnosticsReport(
		this IDiagnostics diagnostics,
		IUdFailureLog failureLog,
		DiagnosticsReportType reportType,
		EventHandler<EventUdFileParameters> fileHandler,
		int operationId,
		string reportTitle)
	{
		try
		{
			var settings = new XmlWriterSettings
			{
				Indent = false
			};

			// Last progress value that triggered a delivery; starting at -1 lets a first value of
			// 0 through.
			var lastLine = -1;

			// memory and writer stay open for the callbacks, and each delivery sends the whole
			// buffer from its start, not only what was added since the previous one.
			var memory = new MemoryStream();
			var writer = XmlWriter.Create(memory, settings);

			var session = default(IDisposable);

			session =
				diagnostics.StartDiagnostics(
					reportType,
					writer,
					delegate (int value)
					{
					},
					delegate (int value)
					{
						// Only every 30th value is recorded, and a repeated value is skipped. A recorded
						// value delivers what the pass wrote to the file handler.
						if (lastLine == value || value % 30 != 0)
						{
							return;
						}
						lastLine = value;
						// Flushing first moves the writer's buffered output into memory, so the
						// bytes sent match what has been written so far. For values 0, 30, 30, 45,
						// 60, deliveries happen at 0, 30 and 60.
						writer.Flush();
						// A Devices report is sent as DeviceReport; any other report type is sent
						// as DiagnosticsData.
						fileHandler(null, new EventUdFileParameters(0, operationId, memory.ToArray(), ContentType.Xml, reportType == DiagnosticsReportType.Devices ? DocumentType.DeviceReport : DocumentType.DiagnosticsData));
					});

			// Keeps the session and writer reachable up to this point so they are not collected
			// while the diagnostics pass may still use them.
			GC.KeepAlive(session);
			GC.KeepAlive(writer);
		}
		catch (Exception exception)
		{
			// The failure is written to the log only when logging is on, but the error is shown in
			// both cases.
			if (failureLog.LogOn)
			{
				failureLog.Write(
					string.Format(ResourceStrings.aze(366784414), diagnostics, reportType, fileHandler, operationId, reportTitle, exception));
			}

			exception.ShowError();
		}
	}

	internal static byte[] RenderReportBytes(this ReportSource source)
	{
		var data =
			WriteXml(
				new Action<XmlWriter>(source.WriteReport));

		data =
			ApplyTransform(
				data,
				GetTransform(
					ResourceStrings.aze(366784297)));

		var settings = new XmlWriterSettings
		{
			Indent = true,
			IndentChars = ResourceStrings.aze(366784422)
		};

		data = new XHtmlTranslator(ConfigValues.GetResourceManager())
				.Translate(data, settings);

		return data;
	}

	public static void MergeIntoHtml(this ReportSource source, Html html)
	{
		var data = RenderReportBytes(source);

		HtmlMerge.MergeReports(html, data);
	}

	private static byte[] ApplyTransform(byte[] data, XslCompiledTransform transform)
	{
		using (var output = new MemoryStream())
		{
			using (var writer = XmlWriter.Create(output, new XmlWriterSettings()))
			{
				using (var input = new MemoryStream(data))
				{
					using (var reader = XmlReader.Create(input))
					{
						// Disposing the writer, which happens before output.ToArray, flushes the
						// transformed result into output; reading any earlier could return a
						// truncated document.
						transform.Transform(reader, writer);
					}
				}
			}

			return output.ToArray();
		}
	}

	private static void ExportReport(Action<XmlWriter> write, string stylesheet)
	{
		var data = WriteXml(write);

		data =
			ApplyTransform(
				data,
				GetTransform(
					stylesheet));

		var settings = new XmlWriterSettings
		{
			Indent = true,
			IndentChars = ResourceStrings.aze(366784422)
		};

		data = new XHtmlTranslator(ConfigValues.GetResourceManager())
				.Translate(data, settings);

		SaveAndOpen(data);
	}

	private static byte[] RenderTransformed(Action<XmlWriter> write, string stylesheet)
	{
		var data = WriteXmlDocument(write);

		data =
			ApplyTransform(
				data,
				GetTransform(
					stylesheet));

		var settings = new XmlWriterSettings
		{
			Indent = true,
			IndentChars = ResourceStrings.aze(366784422)
		};

		data = new XHtmlTranslator(ConfigValues.GetResourceManager())
				.Translate(data, settings);

		return data;
	}

	private static XslCompiledTransform GetTransform(string stylesheet)
	{
		var transform = default(XslCompiledTransform);

		lock (transformCache)
		{
			// Check, load and Add all run under the lock, so two threads cannot compile the same
			// stylesheet or Add the same key twice. A stylesheet that fails to load throws before
			// Add, so nothing is cached for it and the next call tries again.
			if (!transformCache.TryGetValue(stylesheet, out transform))
			{
				transform = new XslCompiledTransform();

				using (var stream = new LoaderStream(stylesheet))
				{
					using (var reader = XmlReader.Create(stream))
					{
						transform.Load(reader);
					}
				}

				transformCache.Add(stylesheet, transform);
			}
		}

		return transform;
	}

	private static byte[] WriteXml(Action<XmlWriter> write)
	{
		using (var memory = new MemoryStream())
		{
			var settings = new XmlWriterSettings();

			using (var writer = XmlWriter.Create(memory, settings))
			{
				// The writer is disposed before memory.ToArray so its buffered output reaches the
				// stream.
				write(writer);
			}

			return memory.ToArray();
		}
	}

	private static byte[] WriteXmlDocument(Action<XmlWriter> write)
	{
		// Same steps as WriteXml: the writer is disposed before the bytes are read.
		using (var memory = new MemoryStream())
		{
			var settings = new XmlWriterSettings();

			using (var writer = XmlWriter.Create(memory, settings))
			{
				write(writer);
			}

			return memory.ToArray();
		}
	}

	private static void SaveAndOpen(byte[] data)
	{
		using (var dialog = new SaveFileDialog())
		{
			dialog.DefaultExt =
				ResourceStrings.aze(366784258);

			dialog.Filter =
				ConfigValues.ahq();

			// Cancelling the dialog writes nothing and opens nothing.
			if (dialog.ShowDialog() != DialogResult.OK)
			{
				return;
			}

			using (var stream = dialog.OpenFile())
			{
				stream.Write(
					data,
					0,
					data.Length);
			}

			// The path goes to Process.Start only after the stream is closed, so the file is
			// complete when it is opened.
			Process.Start(dialog.FileName);
		}
	}
}
