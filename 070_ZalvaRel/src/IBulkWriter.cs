/*
 * Disposable writer that takes a name with a timestamp, a bare row or a whole IDataReader, plus
 * Flush and Cancel.
 */
using System;
using System.Data;

internal interface IBulkWriter : IDisposable
{
  void Write(string name, DateTime timestamp);

  void Write();

  void Write(IDataReader reader);

  void Flush();

  void Cancel();
}
