/*
 * Device selector editor whose query format is the tbl_USERIDandSecuritylevelList table name; all
 * other behaviour comes from DeviceSelectorEditor2.
 */
using ZENBEZA.ConfigurationControl;
using ZENBEZA.ConfigurationControl.Functions;

internal sealed class NamedItemLabel : DeviceSelectorEditor2
{
    public NamedItemLabel() : base()
    {
    }

    protected override string GetDeviceQueryFormat()
    {
        return "tbl_USERIDandSecuritylevelList";
    }
}
