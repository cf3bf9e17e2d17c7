// Joined from the EvteTix panel manager (015 TemplateSelectionDialog.cs) into the IXRIREL family.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using IXRIREL.Config;
using IXRIREL.Utilities;

/// <summary>
/// Picks the device template and the firmware version of a new device.
/// </summary>
internal sealed class TemplateSelectionDialog : Form
{
    private readonly ComboBox templateList = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Left = 12, Top = 12, Width = 260 };
    private readonly ComboBox versionList = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Left = 12, Top = 44, Width = 260 };

    internal TemplateSelectionDialog(IEnumerable<ConfigSource> sources)
    {
        Text = CultureResources.GetString("SelectTemplate");
        FormBorderStyle = FormBorderStyle.FixedDialog;
        StartPosition = FormStartPosition.CenterParent;
        MaximizeBox = false;
        MinimizeBox = false;
        ClientSize = new System.Drawing.Size(284, 110);

        var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 116, Top = 76 };
        var cancel = new Button { Text = CultureResources.GetString("Cancel"), DialogResult = DialogResult.Cancel, Left = 197, Top = 76 };
        AcceptButton = ok;
        CancelButton = cancel;
        Controls.AddRange(new Control[] { templateList, versionList, ok, cancel });

        templateList.SelectedIndexChanged += (s, e) => FillVersions();
        templateList.Items.AddRange(sources.Cast<object>().ToArray());
        if (templateList.Items.Count > 0)
            templateList.SelectedIndex = 0;
        ok.Enabled = templateList.Items.Count > 0;
    }

    private void FillVersions()
    {
        versionList.Items.Clear();
        var source = GetSelectedSource();
        PanelModel model;
        if (source != null && Enum.TryParse(source.GetModel(), out model))
            versionList.Items.AddRange(PanelModelData.ValueOf(model).FirmwareList);
        if (versionList.Items.Count > 0)
            versionList.SelectedIndex = versionList.Items.Count - 1;
    }

    internal ConfigSource GetSelectedSource()
    {
        return templateList.SelectedItem as ConfigSource;
    }

    internal string GetSelectedVersion()
    {
        return versionList.SelectedItem as string;
    }
}
