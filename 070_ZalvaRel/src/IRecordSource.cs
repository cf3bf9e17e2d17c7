/// <summary>
/// Record sources hand out cursors; the generic form adds a typed, closable cursor.
/// </summary>
internal interface IRecordSource
{
  IRecordCursor GetCursor();
}

internal interface IRecordSource<T> : IRecordSource
{
  ITypedRecordCursor<T> GetEnumerator();
}
