/// <summary>
/// Declares a single parameterless Flush operation; implementers supply all behavior.
/// </summary>
internal interface IFlushable
{
  void Flush();
}
