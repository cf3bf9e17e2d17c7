// Joined from EvteTix's ControlEnums.cs (011): the command and control view's list modes and reader
// command kinds.

/// <summary>
/// How the status grid lists an entity: by the record list, by the entity's locations, both, or
/// as the terminals list.
/// </summary>
internal enum ViewMode
{
    ByList,
    ByEntity,
    ByListAndEntity,
    Terminals
}

/// <summary>
/// Reader configuration commands: the ones that carry the engineer code as argument.
/// </summary>
internal enum OperationCode
{
    None = 0,
    WithCode = 1
}
