/*
 * A drop-down property editor that shows each name of the CfgRegisterFlags enum, found through the
 * TypeMaker given to the constructor, as a checkbox. It pre-checks the boxes from the bits of the
 * current integer value and turns the checked boxes back into an integer once the drop-down
 * closes. A selection-change handler sets a flag, so the value is replaced only when the user
 * touched the list; otherwise the incoming value is returned as is.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using ZalvaRel.Configuration;

internal sealed class FlagsEditor : UITypeEditorDisplay
{
    public override void PaintValue(PaintValueEventArgs e)
    {
    }

    public override bool GetPaintValueSupported(ITypeDescriptorContext context)
    {
        return false;
    }

    public override bool IsDropDownResizable
    {
        get { return true; }
    }

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
        // Without a context the grid offers no editor at all.
        return context == null ? UITypeEditorEditStyle.None : UITypeEditorEditStyle.DropDown;
    }

    [RefreshProperties(RefreshProperties.All)]
    public override object EditValue(ITypeDescriptorContext context, System.IServiceProvider provider, object value)
    {
        if (provider.GetService(typeof(IWindowsFormsEditorService)) is IWindowsFormsEditorService srv)
        {
            CheckedListBox ckb = new CheckedListBox();
            ckb.Height = 230;

            ckb.SelectedValueChanged += Ckb_SelectedValueChanged;

            ckb.Items.AddRange(System.Enum.GetNames(typeMaker.GetDefType("CfgRegisterFlags")));
            ckb.CheckOnClick = true;
            int number;
            if (value != null && int.TryParse(value.ToString(), out number))
            {
                // Values outside 0 to 65535 only raise a warning box; the decoding below still
                // runs for any positive number.
                if (number < 0 || number > 65535)
                {
                    MessageBox.Show(EvteTix.Config.CultureResources.GetString("DeviceCfg.srtInvalidNbr"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                }

                if (number > 0)
                {
                    var str = System.Convert.ToString(number, 2);

                    int j = 0;
                    // Reads the binary string from the right so the lowest bit checks item 0; 5
                    // ("101") checks items 0 and 2. A bit past the last item is skipped.
                    for (int i = str.Length - 1; i >= 0; i--)
                    {
                        if (str[i] == '1' && j < ckb.Items.Count)
                            ckb.SetItemCheckState(j, CheckState.Checked);
                        j++;
                    }
                }
            }

            // DropDownControl returns only when the drop-down closes, so the loop below reads the
            // user's final choices.
            srv.DropDownControl(ckb);

            string bits = string.Empty;
            // Prepending each digit makes item 0 the lowest bit, the reverse of the decoding
            // above: with four items and items 0 and 2 checked, bits becomes "0101", which is 5.
            for (int i = 0; i < ckb.Items.Count; i++)
            {
                if (ckb.GetItemCheckState(i) == CheckState.Checked)
                    bits = "1" + bits;
                else
                    bits = "0" + bits;
            }

            if (updatedField)
                value = System.Convert.ToInt32(bits, 2);
            // Resetting the flag keeps one edit's change from applying to the next call.
            updatedField = false;
        }
        return value;
    }

    private bool updatedField;
    private readonly TypeMaker typeMaker;
    private GetTextDelegate getText;

    internal FlagsEditor(TypeMaker maker)
    {
        typeMaker = maker;
    }

    private void Ckb_SelectedValueChanged(object sender, System.EventArgs e)
    {
        updatedField = true;
    }
}
