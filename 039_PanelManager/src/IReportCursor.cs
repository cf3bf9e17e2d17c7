/// <summary>
/// Declares a cursor with HasNext, an untyped Current and Reset; implementers define advancing.
/// </summary>
internal interface IReportCursor
{
  bool HasNext();
  object Current();
  void Reset();
}
