// Written from its one caller: DeviceOperation's subclasses hand back the parser of their reply
// (CreateResponseParser); nothing in the tree derives from DeviceOperation or reads a parser, so it
// declares no member.
/// <summary>
/// Reads the reply of a device operation.
/// </summary>
internal interface IResponseParser
{
}
