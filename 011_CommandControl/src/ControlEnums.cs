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

/// <summary>
/// The state of the sensor list window: idle, a test running, or finished.
/// </summary>
internal enum ItemStateKind
{
    Idle = 0,
    Running,
    Finished
}

/// <summary>
/// The control names the sensor state reporter asks the panel for.
/// </summary>
internal static class DeviceStateTestNames
{
    internal const string IR_CONT_V = "IR_CONT_V";
}
