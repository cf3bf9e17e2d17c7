/// <summary>
/// Queries of the records a device table holds on one panel: index in column 0, name in column 1.
/// Format arguments: index field, [name field,] table, panel id.
/// </summary>
internal static class PanelConstants
{
    internal const string AvailableItemsAsPosition = "SELECT {0}, '' FROM {1} WHERE DeviceIndex = {2}";

    internal const string AvailableItemsAsNameWithPosition = "SELECT {0}, {1} FROM {2} WHERE DeviceIndex = {3}";
}
