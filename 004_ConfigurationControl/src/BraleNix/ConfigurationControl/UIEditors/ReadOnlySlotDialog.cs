// Written: the read-only dialog UIDCOnboardEthernet opens for a DGP's onboard network settings (one line per setting).
// The settings' SQL is the part's string-table text: its entry is named here and gives its name, as StringTable's named entries do.
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

namespace BraleNix.ConfigurationControl.UIEditors
{
    /// <summary>
    /// Lists the onboard network settings of a DGP of the panel; nothing can be changed. A failed read is kept and
    /// shown by ShowError.
    /// </summary>
    internal sealed class ReadOnlySlotDialog : Form
    {
        private const string OnboardEthernetSql = "#OnboardEthernetSql";

        private readonly ListView settingsList = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HeaderStyle = ColumnHeaderStyle.None };
        private string error;

        internal ReadOnlySlotDialog(IUdFailureLog failureLog, int panelId, int panelInstance, IDbCommand command, TypeEditorClass typeEditor)
        {
            Text = "Onboard Ethernet";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(420, 300);
            Button close = new Button { Text = "Close", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
            settingsList.Columns.Add(string.Empty, 400);
            Controls.Add(settingsList);
            Controls.Add(close);
            CancelButton = close;

            try
            {
                foreach (string setting in ReadSettings(command, panelId, panelInstance))
                    settingsList.Items.Add(setting);
            }
            catch (Exception ex)
            {
                if (failureLog.LogOn)
                    failureLog.Write(string.Format("ReadOnlySlotDialog: reading the onboard settings of DGP {0} on panel {1} failed: {2}", panelInstance, panelId, ex));
                error = ex.Message;
            }
        }

        /// <summary>
        /// Shows why the settings could not be read, if they could not.
        /// </summary>
        internal void ShowError()
        {
            if (!string.IsNullOrEmpty(error))
                MessageBox.Show(this, error, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private static List<string> ReadSettings(IDbCommand command, int panelId, int panelInstance)
        {
            List<string> settings = new List<string>();
            command.Parameters.Clear();
            command.AddParameter("@panelId", DbType.Int32).Value = panelId;
            command.AddParameter("@panelInstance", DbType.Int32).Value = panelInstance;
            foreach (object[] row in DBMgr.GetArray(command, OnboardEthernetSql))
                settings.Add(string.Join(" ", Array.ConvertAll(row, cell => Convert.ToString(cell))));
            return settings;
        }
    }
}
