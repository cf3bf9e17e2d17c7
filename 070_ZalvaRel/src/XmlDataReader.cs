/*
 * Loads an XML export into the database within one transaction. The XmlReader skips whitespace,
 * comments and processing instructions, and each child element is handed to a RowLoader. A
 * document is read once, by ReadDocument or ReadDocumentWithHeader, and both close the reader.
 * Scalar lookups go through one shared command bound to the transaction and are cached by their
 * SQL text. Dispose frees only that shared command.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Xml;
using UdPluginApi.Utilities;

internal sealed class XmlDataReader : IDisposable {
	readonly IUdFailureLog localLog;
	readonly IDbTransaction localTransaction;
	readonly int localVersion;
	readonly XmlReader localReader;
	readonly IDbCommand localNavigationCommand;
	/// <summary>
	/// Maps exact SQL text to its integer result for the life of this reader, so repeated lookups
	/// reach the database only once and never see later changes.
	/// </summary>
	readonly IDictionary<string, int> localQueries = new Dictionary<string, int>();

	internal XmlDataReader(IUdFailureLog log, IDbTransaction transaction, int version, TextReader input) {
		localLog = log;
		localTransaction = transaction;
		localVersion = version;
		var settings = new XmlReaderSettings();
		settings.IgnoreWhitespace = true;
		settings.IgnoreComments = true;
		settings.IgnoreProcessingInstructions = true;
		localReader = XmlReader.Create(input, settings);
		localNavigationCommand = localTransaction.Connection.CreateCommand();
		localNavigationCommand.Transaction = transaction;
	}

	internal int GetLevel() {
		return localVersion;
	}

	internal XmlReader GetReader() {
		return localReader;
	}

	public void Dispose() {
		Dispose(true);
	}

	internal IDbCommand CreateCommand() {
		var command = localTransaction.Connection.CreateCommand();
		command.Transaction = localTransaction;
		return command;
	}

	/// <summary>
	/// Reads the root's attributes, then the first child as the header, then each remaining child
	/// as a row.
	/// </summary>
	internal void ReadDocumentWithHeader(Action<string, string> attribute, ReportConfigReader config) {
		localReader.MoveToContent();
		AttributePairs.ReadAttributePair(localReader, attribute);
		ReadHeader(config);
		while (ReadNext())
			new RowLoader(localLog, this, config).Load();
		localReader.Close();
	}

	internal void ReadDocument(ReportConfigReader config) {
		localReader.MoveToContent();
		while (ReadNext())
			new RowLoader(localLog, this, config).Load();
		localReader.Close();
	}

	internal int ExecuteScalarCached(string query) {
		int result;
		if (localQueries.TryGetValue(query, out result)) return result;
		localNavigationCommand.CommandText = query;
		// ExecuteScalar gives null when there are no rows, and Convert.ToInt32 turns null into 0,
		// which is cached like any other result.
		result = Convert.ToInt32(localNavigationCommand.ExecuteScalar(), CultureInfo.InvariantCulture);
		localQueries.Add(query, result);
		return result;
	}

	void ReadHeader(ReportConfigReader config) {
		ReadNext();
		var loader = new RowLoader(localLog, this, config);
		loader.Load();
	}

	bool ReadNext() {
		// Returns false at the end of input or on any end element, which ends the load loops.
		return localReader.Read() && localReader.NodeType != XmlNodeType.EndElement;
	}

	void Dispose(bool disposing) {
		if (disposing)
			localNavigationCommand.Dispose();
	}
}
