using System;
using System.Drawing;
using System.Windows.Forms;
using UdPluginApi.Data;
using UdPluginApi.Framework;

/// <summary>
/// The plug-in's connection settings dialog (IUdActivator.Configure), written from its callers in
/// plain form: one field per ConnectionSettings slot (user name, password, token, PIN, account
/// code). OK is taken only when every field is valid and the host's validate delegate accepts the
/// settings; Cancel returns null.
/// </summary>
internal sealed class PluginConfigurator : Form
{
    private static readonly string[] Labels = { "User name", "Password", "Token", "PIN", "Account code" };

    private readonly TextBox[] fields = new TextBox[Labels.Length];
    private readonly ConnectionSettings settings;
    private readonly ValidateConfigurationParameters validate;

    private PluginConfigurator(string title, ConnectionSettings settings, ValidateConfigurationParameters validate)
    {
        this.settings = settings;
        this.validate = validate;
        Text = title;
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = MinimizeBox = false;
        StartPosition = FormStartPosition.CenterParent;
        ClientSize = new Size(320, 40 + 28 * Labels.Length);

        string[] values = { settings.GetUsername(), settings.GetPassword(), settings.GetToken(), settings.GetPin(), settings.GetAccountCode() };
        for (int i = 0; i < Labels.Length; i++)
        {
            Controls.Add(new Label { Text = Labels[i], Location = new Point(8, 11 + 28 * i), AutoSize = true });
            fields[i] = new TextBox { Text = values[i], Location = new Point(110, 8 + 28 * i), Width = 200, UseSystemPasswordChar = i == 1 };
            Controls.Add(fields[i]);
        }
        var ok = new Button { Text = "OK", Location = new Point(154, 8 + 28 * Labels.Length), DialogResult = DialogResult.None };
        var cancel = new Button { Text = "Cancel", Location = new Point(235, 8 + 28 * Labels.Length), DialogResult = DialogResult.Cancel };
        ok.Click += OnOk;
        Controls.Add(ok);
        Controls.Add(cancel);
        AcceptButton = ok;
        CancelButton = cancel;
    }

    private void OnOk(object sender, EventArgs e)
    {
        try
        {
            settings.SetUsername(fields[0].Text);
            settings.SetPassword(fields[1].Text);
            settings.SetToken(fields[2].Text);
            settings.SetPin(fields[3].Text);
            settings.SetAccountCode(fields[4].Text);
        }
        catch (ArgumentException error)
        {
            MessageBox.Show(this, error.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }
        if (validate == null || validate(settings))
            DialogResult = DialogResult.OK;
    }

    /// <summary>
    /// Shows the dialog over the given settings. done tells the caller to go on (connect or back
    /// up) after OK when backup was asked for.
    /// </summary>
    internal static IUdConfigurationParameters Configure(string pluginId, IUdConfigurationParameters parameters, ValidateConfigurationParameters validate, bool backup, out bool done)
    {
        using (var dialog = new PluginConfigurator(pluginId, new ConnectionSettings(parameters), validate))
        {
            bool confirmed = dialog.ShowDialog() == DialogResult.OK;
            done = confirmed && backup;
            return confirmed ? dialog.settings : null;
        }
    }
}
