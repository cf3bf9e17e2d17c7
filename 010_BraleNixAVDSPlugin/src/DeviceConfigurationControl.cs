// The connection settings editor the activator opens (IUdActivator.Configure), which no part holds:
// written from its callers. It edits ConnectionSettings' four fields; OK is taken only when each
// field is valid and the host's check accepts the result.
using System;
using System.Drawing;
using System.Windows.Forms;
using UdPluginApi.Data;
using UdPluginApi.Framework;

internal sealed class DeviceConfigurationControl : Form
{
    private readonly TextBox[] fields = new TextBox[4];
    private readonly ValidateConfigurationParameters validate;
    private ConnectionSettings result;

    private DeviceConfigurationControl(string title, ConnectionSettings settings, ValidateConfigurationParameters validate)
    {
        this.validate = validate;

        Text = title;
        FormBorderStyle = FormBorderStyle.FixedDialog;
        StartPosition = FormStartPosition.CenterParent;
        ClientSize = new Size(320, 170);
        MinimizeBox = false;
        MaximizeBox = false;

        string[] labels = { "Code", "Key 1", "Key 2", "Account code" };
        string[] values = { settings.GetCode(), settings.GetFirstKey(), settings.GetSecondKey(), settings.GetAccountCode() };

        for (int i = 0; i < fields.Length; i++)
        {
            Controls.Add(new Label { Text = labels[i], Location = new Point(10, 13 + i * 28), AutoSize = true });
            fields[i] = new TextBox { Text = values[i], Location = new Point(110, 10 + i * 28), Width = 200, UseSystemPasswordChar = i == 1 || i == 2 };
            Controls.Add(fields[i]);
        }

        Button ok = new Button { Text = "OK", Location = new Point(150, 130), Width = 75 };
        Button cancel = new Button { Text = "Cancel", Location = new Point(235, 130), Width = 75, DialogResult = DialogResult.Cancel };
        ok.Click += (sender, e) => Accept();
        Controls.Add(ok);
        Controls.Add(cancel);
        AcceptButton = ok;
        CancelButton = cancel;

        result = settings;
    }

    /// <summary>
    /// The settings from the fields, or null when a field is not valid.
    /// </summary>
    internal ConnectionSettings ReadFields()
    {
        ConnectionSettings settings = new ConnectionSettings(string.Empty) { DeviceIdentifier = result.DeviceIdentifier };

        try
        {
            settings.SetCode(fields[0].Text);
            settings.SetFirstKey(fields[1].Text);
            settings.SetSecondKey(fields[2].Text);
            settings.SetAccountCode(fields[3].Text);
        }
        catch (ArgumentException)
        {
            return null;
        }

        return settings;
    }

    private void Accept()
    {
        ConnectionSettings settings = ReadFields();

        if (settings == null || (validate != null && !validate(settings)))
        {
            MessageBox.Show(this, "Invalid value", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }

        result = settings;
        DialogResult = DialogResult.OK;
    }

    /// <summary>
    /// Shows the editor on the given settings; null when cancelled. goAheadConnection tells the
    /// caller to connect with the result: only when asked to (checkIp) and the editor was
    /// confirmed.
    /// </summary>
    internal static IUdConfigurationParameters Configure(string title, IUdConfigurationParameters parameters, ValidateConfigurationParameters validate, bool checkIp, out bool goAheadConnection)
    {
        using (DeviceConfigurationControl dialog = new DeviceConfigurationControl(title, new ConnectionSettings(parameters), validate))
        {
            bool confirmed = dialog.ShowDialog() == DialogResult.OK;

            goAheadConnection = confirmed && checkIp;

            return confirmed ? dialog.result : null;
        }
    }
}
