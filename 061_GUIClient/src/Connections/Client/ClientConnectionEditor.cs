using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GUIClient.Api;
using RalroLin.Api;
using RalroLin.Connection;
using UdPluginApi.Utilities;

namespace GUIClient.Connections.Client
{
    /// <summary>
    /// Edits one client connection: its description, its kind (serial, modem, TCP/IP, UDP/IP,
    /// Safetel, UC, UCx40) and the kind's own editor, which also tells whether the panel is called
    /// back over OH.
    /// </summary>
    internal sealed class ClientConnectionEditor : Form
    {
        private readonly IUdFailureLog failureLog;
        private readonly DefaultParameters defaultParameters;
        private readonly TextBox descriptionTextBox;
        private readonly ComboBox kindComboBox;
        private readonly Panel editorPanel;
        private readonly Button okButton;
        private readonly List<Kind> kinds;
        private readonly ModemClientConnectionEditor modemEditor;

        internal ClientConnectionEditor(IHelpFile helpFile, IUdFailureLog failureLog, DefaultParameters defaultParameters, string deviceInfo, bool discovery)
        {
            this.failureLog = failureLog;
            this.defaultParameters = defaultParameters;

            this.Text = deviceInfo;
            this.StartPosition = FormStartPosition.CenterParent;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.ClientSize = new Size(480, 420);

            var helpProvider = new HelpProvider { HelpNamespace = helpFile.Location };
            helpProvider.SetShowHelp(this, true);

            this.modemEditor = new ModemClientConnectionEditor(failureLog);
            this.kinds = new List<Kind>
            {
                new Kind("Serial", new SerialClientConnectionEditor(failureLog, discovery)),
                new Kind("Modem", this.modemEditor),
                new Kind("TCP/IP", new TcpIpClientConnectionEditor(failureLog, discovery)),
                new Kind("UDP/IP", new UdpIpClientConnectionEditor(failureLog)),
                new Kind("Safetel", new SafetelClientConnectionEditor(failureLog)),
                new Kind("UC", new UCClientConnectionEditor(failureLog)),
                new Kind("UCx40", new UCx40ClientConnectionEditor(failureLog)),
            };

            var top = new TableLayoutPanel { Dock = DockStyle.Top, Height = 64, ColumnCount = 2, Padding = new Padding(8) };
            top.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 110));
            top.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            this.descriptionTextBox = new TextBox { Dock = DockStyle.Fill };
            this.kindComboBox = new ComboBox { Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDownList };
            this.kindComboBox.Items.AddRange(this.kinds.Cast<object>().ToArray());
            top.Controls.Add(new Label { Text = "Description", AutoSize = true, Anchor = AnchorStyles.Left });
            top.Controls.Add(this.descriptionTextBox);
            top.Controls.Add(new Label { Text = Properties.Resources.Connection, AutoSize = true, Anchor = AnchorStyles.Left });
            top.Controls.Add(this.kindComboBox);

            this.editorPanel = new Panel { Dock = DockStyle.Fill, Padding = new Padding(8) };

            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            this.okButton = new Button { Text = "OK", DialogResult = DialogResult.OK };
            buttons.Controls.Add(cancelButton);
            buttons.Controls.Add(this.okButton);
            this.AcceptButton = this.okButton;
            this.CancelButton = cancelButton;

            this.Controls.Add(this.editorPanel);
            this.Controls.Add(top);
            this.Controls.Add(buttons);

            foreach (var kind in this.kinds)
            {
                kind.Editor.Initialize(defaultParameters);
                kind.Editor.OnChange += (sender, e) => this.UpdateControls();
            }

            this.kindComboBox.SelectedIndexChanged += (sender, e) => this.ShowEditor();
            this.kindComboBox.SelectedIndex = 0;
        }

        internal string Description
        {
            get => this.descriptionTextBox.Text;
            set => this.descriptionTextBox.Text = value;
        }

        /// <summary>
        /// The connection the selected kind's editor describes. Setting it selects the kind whose
        /// editor accepts it.
        /// </summary>
        internal Uri ConnectionString
        {
            get => this.SelectedKind.Editor.ConnectionString;
            set
            {
                var kind = this.kinds.FirstOrDefault(k => k.Editor.Accept(value));
                if (kind == null)
                    return;

                this.kindComboBox.SelectedItem = kind;
                kind.Editor.ConnectionString = value;
                this.UpdateControls();
            }
        }

        internal bool OHCallback
        {
            get => this.SelectedKind.Editor.OHCallback;
            set => this.SelectedKind.Editor.OHCallback = value;
        }

        internal void SetupModemGroups(IEnumerable<string> groupNames)
        {
            this.modemEditor.SetModemGroups(groupNames ?? Enumerable.Empty<string>());
        }

        private Kind SelectedKind => (Kind)this.kindComboBox.SelectedItem;

        private void ShowEditor()
        {
            this.editorPanel.Controls.Clear();
            var control = (Control)this.SelectedKind.Editor;
            control.Dock = DockStyle.Fill;
            this.editorPanel.Controls.Add(control);
            this.UpdateControls();
        }

        private void UpdateControls()
        {
            try
            {
                this.okButton.Enabled = this.SelectedKind.Editor.IsValid;
            }
            catch (Exception ex)
            {
                if (this.failureLog.LogOn)
                    this.failureLog.Write($"GUIClient.ClientConnectionEditor.UpdateControls() FAILED. Exception: {ex}");
                this.okButton.Enabled = false;
            }
        }

        private sealed class Kind
        {
            internal Kind(string name, IClientConnectionEditor editor)
            {
                this.Name = name;
                this.Editor = editor;
            }

            internal string Name { get; }

            internal IClientConnectionEditor Editor { get; }

            public override string ToString() => this.Name;
        }
    }
}
