/// <summary>
/// A forward record cursor; the typed variant adds a typed Current and Close.
/// </summary>
internal interface IRecordCursor
{
  bool MoveNext();

  object Current();

  void Reset();
}

internal interface ITypedRecordCursor<T> : IRecordCursor, IRecordCloser
{
  new T Current();
}

internal interface IRecordCloser
{
  void Close();
}
