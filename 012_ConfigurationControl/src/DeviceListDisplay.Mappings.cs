// The rest of DeviceListDisplay, the gate-mapping editor (DeviceListDisplay.cs holds the editor,
// DeviceListDisplay.Readers.cs its device and gate readers): the connection those readers use and the
// panel's gate mappings the editor asks for, which no part holds: written from the editor's calls.
using System.Collections.Generic;
using System.Data;

internal sealed partial class DeviceListDisplay
{
    /// <summary>
    /// The connection of the bag being edited, for the readers.
    /// </summary>
    private IDbConnection Connection;

    /// <summary>
    /// The panel's gate mappings: the validity periods mapped to the panel's event types.
    /// </summary>
    private IEnumerable<ValidityPeriod> LoadMappings(IDbCommand cmd, int panelId)
    {
        Connection = cmd.Connection;

        return Populate(panelId);
    }
}
