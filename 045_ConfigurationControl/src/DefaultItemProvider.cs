/*
 * Gives the base editor a constant constructor string and a constant INI path as its panel query.
 */
using System;

internal sealed class DefaultItemProvider : DeviceCheckedListEditor
{
    public DefaultItemProvider()
      : base("EPC Variant ID Dlg Type Value Edit")
    {
    }
    protected override String GetPanelQuery()
    {
        return "\\UFE_SetUp\\HBSetting.ini";
    }
}
