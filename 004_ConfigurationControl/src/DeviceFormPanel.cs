/*
 * Calls Initialize first, because it clears the grid and loads the command and relay counts that
 * the value combo boxes need. It then adds enum combo boxes for fields 2 and 3 and event-relay
 * combo boxes for fields 5 and 6, on rows matching those indexes.
 */
using System.Data;
using System.Windows.Forms;
using ZalvaRel.Configuration;

/// <summary>
/// Fills a table layout with the editors of a device record.
/// </summary>
internal sealed class DeviceFormPanel : TableFormBase, IFormPopulator
{
    public void Populate(IDbCommand command, TableLayoutPanel container, TypeMaker typeMaker, TextBox[] fields, int panelID)
    {
        Initialize(panelID, command, container, 2, 4);
        AddEnumComboBox(container, StringTable.DeviceField2Label, 2, typeMaker.GetDefType(StringTable.DeviceField2TypeName), fields[2]);
        AddEnumComboBox(container, StringTable.DeviceField3Label, 3, typeMaker.GetDefType(StringTable.DeviceField3TypeName), fields[3]);
        AddValueComboBox(container, StringTable.DeviceField5Label, 5, ValueSourceKind.EventRelay, fields[5]);
        AddValueComboBox(container, StringTable.DeviceField6Label, 6, ValueSourceKind.EventRelay, fields[6]);
    }
}
