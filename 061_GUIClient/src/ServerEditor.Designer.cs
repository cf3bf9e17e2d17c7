using System.ComponentModel;
using System.Windows.Forms;

namespace GUIClient {
    partial class ServerEditor {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if(disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ServerEditor));
            this.labelDescription = new Label();
            this.textBoxDescription = new TextBox();
            this.labelPlugin = new Label();
            this.comboBoxPlugin = new ComboBox();
            this.buttonConfigurePlugin = new Button();
            this.tabControl = new TabControl();
            this.tabPageTcp = new TabPage();
            this.numericUpDownPort = new NumericUpDown();
            this.labelPort = new Label();
            this.tabPageModem = new TabPage();
            this.labelNetworkId = new Label();
            this.buttonModemTemplates = new Button();
            this.textBoxInitializationStrings = new TextBox();
            this.labelInitializationStrings = new Label();
            this.labelStopBits = new Label();
            this.comboBoxStopBits = new ComboBox();
            this.labelBaudRate = new Label();
            this.comboBoxBaudRate = new ComboBox();
            this.labelParity = new Label();
            this.comboBoxParity = new ComboBox();
            this.labelSerialPort = new Label();
            this.comboBoxSerialPort = new ComboBox();
            this.tabPageOH = new TabPage();
            this.label2 = new Label();
            this.label1 = new Label();
            this.tbAppHost = new TextBox();
            this.tbPanelHost = new TextBox();

            this.buttonOk = new Button();
            this.buttonCancel = new Button();
            this.modemContextMenuStrip = new ContextMenuStrip(this.components);
            this.genericModemToolStripMenuItem = new ToolStripMenuItem();
            this.virtualModemToolStripMenuItem = new ToolStripMenuItem();
            this.modemToolStripMenuItemSeparator = new ToolStripSeparator();
            this.comboBoxNetworkId = new ComboBox();
            this.tabControl.SuspendLayout();
            this.tabPageTcp.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPort)).BeginInit();
            this.tabPageModem.SuspendLayout();
            this.tabPageOH.SuspendLayout();
            this.modemContextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelDescription
            // 
            resources.ApplyResources(this.labelDescription, "labelDescription");
            this.labelDescription.Name = "labelDescription";
            // 
            // textBoxDescription
            // 
            resources.ApplyResources(this.textBoxDescription, "textBoxDescription");
            this.textBoxDescription.Name = "textBoxDescription";
            // 
            // labelPlugin
            // 
            resources.ApplyResources(this.labelPlugin, "labelPlugin");
            this.labelPlugin.Name = "labelPlugin";
            // 
            // comboBoxPlugin
            // 
            resources.ApplyResources(this.comboBoxPlugin, "comboBoxPlugin");
            this.comboBoxPlugin.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxPlugin.FormattingEnabled = true;
            this.comboBoxPlugin.Name = "comboBoxPlugin";
            this.comboBoxPlugin.SelectedIndexChanged += this.SelectedPluginChanged;
            // 
            // buttonConfigurePlugin
            // 
            resources.ApplyResources(this.buttonConfigurePlugin, "buttonConfigurePlugin");
            this.buttonConfigurePlugin.Name = "buttonConfigurePlugin";
            this.buttonConfigurePlugin.UseVisualStyleBackColor = true;
            this.buttonConfigurePlugin.Click += this.ConfigurePluginProbe;
            // 
            // tabControl
            // 
            resources.ApplyResources(this.tabControl, "tabControl");
            this.tabControl.Controls.Add(this.tabPageTcp);
            this.tabControl.Controls.Add(this.tabPageModem);
            this.tabControl.Controls.Add(this.tabPageOH);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Selected += this.ServerTypeChanged;
            // 
            // tabPageTcp
            // 
            this.tabPageTcp.Controls.Add(this.numericUpDownPort);
            this.tabPageTcp.Controls.Add(this.labelPort);
            resources.ApplyResources(this.tabPageTcp, "tabPageTcp");
            this.tabPageTcp.Name = "tabPageTcp";
            this.tabPageTcp.UseVisualStyleBackColor = true;
            // 
            // numericUpDownPort
            // 
            resources.ApplyResources(this.numericUpDownPort, "numericUpDownPort");
            this.numericUpDownPort.Name = "numericUpDownPort";
            // 
            // labelPort
            // 
            resources.ApplyResources(this.labelPort, "labelPort");
            this.labelPort.Name = "labelPort";
            // 
            // tabPageModem
            // 
            this.tabPageModem.Controls.Add(this.comboBoxNetworkId);
            this.tabPageModem.Controls.Add(this.labelNetworkId);
            this.tabPageModem.Controls.Add(this.buttonModemTemplates);
            this.tabPageModem.Controls.Add(this.textBoxInitializationStrings);
            this.tabPageModem.Controls.Add(this.labelInitializationStrings);
            this.tabPageModem.Controls.Add(this.labelStopBits);
            this.tabPageModem.Controls.Add(this.comboBoxStopBits);
            this.tabPageModem.Controls.Add(this.labelBaudRate);
            this.tabPageModem.Controls.Add(this.comboBoxBaudRate);
            this.tabPageModem.Controls.Add(this.labelParity);
            this.tabPageModem.Controls.Add(this.comboBoxParity);
            this.tabPageModem.Controls.Add(this.labelSerialPort);
            this.tabPageModem.Controls.Add(this.comboBoxSerialPort);
            resources.ApplyResources(this.tabPageModem, "tabPageModem");
            this.tabPageModem.Name = "tabPageModem";
            this.tabPageModem.UseVisualStyleBackColor = true;
            //
            // labelNetworkId
            //
            resources.ApplyResources(this.labelNetworkId, "labelNetworkId");
            this.labelNetworkId.Name = "labelNetworkId";
            // 
            // buttonModemTemplates
            // 
            resources.ApplyResources(this.buttonModemTemplates, "buttonModemTemplates");
            this.buttonModemTemplates.Name = "buttonModemTemplates";
            this.buttonModemTemplates.UseMnemonic = false;
            this.buttonModemTemplates.UseVisualStyleBackColor = true;
            this.buttonModemTemplates.Click += this.SelectModemInitializationString;
            // 
            // textBoxInitializationStrings
            // 
            this.textBoxInitializationStrings.AcceptsReturn = true;
            resources.ApplyResources(this.textBoxInitializationStrings, "textBoxInitializationStrings");
            this.textBoxInitializationStrings.Name = "textBoxInitializationStrings";
            this.textBoxInitializationStrings.TextChanged += this.ValueChanged;
            // 
            // labelInitializationStrings
            // 
            resources.ApplyResources(this.labelInitializationStrings, "labelInitializationStrings");
            this.labelInitializationStrings.Name = "labelInitializationStrings";
            // 
            // labelStopBits
            // 
            resources.ApplyResources(this.labelStopBits, "labelStopBits");
            this.labelStopBits.Name = "labelStopBits";
            // 
            // comboBoxStopBits
            // 
            resources.ApplyResources(this.comboBoxStopBits, "comboBoxStopBits");
            this.comboBoxStopBits.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxStopBits.FormattingEnabled = true;
            this.comboBoxStopBits.Items.AddRange(new object[] {
            resources.GetString("comboBoxStopBits.Items"),
            resources.GetString("comboBoxStopBits.Items1")
            });
            this.comboBoxStopBits.Name = "comboBoxStopBits";
            this.comboBoxStopBits.SelectedIndexChanged += this.ValueChanged;
            // 
            // labelBaudRate
            // 
            resources.ApplyResources(this.labelBaudRate, "labelBaudRate");
            this.labelBaudRate.Name = "labelBaudRate";
            // 
            // comboBoxBaudRate
            // 
            resources.ApplyResources(this.comboBoxBaudRate, "comboBoxBaudRate");
            this.comboBoxBaudRate.FormattingEnabled = true;
            this.comboBoxBaudRate.Name = "comboBoxBaudRate";
            this.comboBoxBaudRate.TextChanged += this.ValueChanged;
            // 
            // labelParity
            // 
            resources.ApplyResources(this.labelParity, "labelParity");
            this.labelParity.Name = "labelParity";
            // 
            // comboBoxParity
            // 
            resources.ApplyResources(this.comboBoxParity, "comboBoxParity");
            this.comboBoxParity.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxParity.FormattingEnabled = true;
            this.comboBoxParity.Items.AddRange(new object[] {
            resources.GetString("comboBoxParity.Items"),
            resources.GetString("comboBoxParity.Items1"),
            resources.GetString("comboBoxParity.Items2"),
            resources.GetString("comboBoxParity.Items3"),
            resources.GetString("comboBoxParity.Items4")});
            this.comboBoxParity.Name = "comboBoxParity";
            this.comboBoxParity.SelectedIndexChanged += this.ValueChanged;
            // 
            // labelSerialPort
            // 
            resources.ApplyResources(this.labelSerialPort, "labelSerialPort");
            this.labelSerialPort.Name = "labelSerialPort";
            // 
            // comboBoxSerialPort
            // 
            resources.ApplyResources(this.comboBoxSerialPort, "comboBoxSerialPort");
            this.comboBoxSerialPort.FormattingEnabled = true;
            this.comboBoxSerialPort.Name = "comboBoxSerialPort";
            this.comboBoxSerialPort.TextChanged += this.ValueChanged;
            // 
            // tabPageOH
            // 
            this.tabPageOH.Controls.Add(this.label2);
            this.tabPageOH.Controls.Add(this.label1);
            this.tabPageOH.Controls.Add(this.tbAppHost);
            this.tabPageOH.Controls.Add(this.tbPanelHost);
            resources.ApplyResources(this.tabPageOH, "tabPageOH");
            this.tabPageOH.Name = "tabPageOH";
            this.tabPageOH.UseVisualStyleBackColor = true;
            

            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            
            resources.ApplyResources(this.tbAppHost, "tbAppHost");
            this.tbAppHost.Name = "tbAppHost";
            this.tbAppHost.TextChanged += this.ValueChanged;
            
            resources.ApplyResources(this.tbPanelHost, "tbPanelHost");
            this.tbPanelHost.Name = "tbPanelHost";
            this.tbPanelHost.TextChanged += this.ValueChanged;
            // 
            // buttonOk
            // 
            resources.ApplyResources(this.buttonOk, "buttonOk");
            this.buttonOk.DialogResult = DialogResult.OK;
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // modemContextMenuStrip
            // 
            this.modemContextMenuStrip.Items.AddRange(new ToolStripItem[] {
            this.genericModemToolStripMenuItem,
            this.virtualModemToolStripMenuItem,
            this.modemToolStripMenuItemSeparator});
            this.modemContextMenuStrip.Name = "contextMenuStrip";
            resources.ApplyResources(this.modemContextMenuStrip, "modemContextMenuStrip");
            // 
            // genericModemToolStripMenuItem
            // 
            this.genericModemToolStripMenuItem.Name = "genericModemToolStripMenuItem";
            resources.ApplyResources(this.genericModemToolStripMenuItem, "genericModemToolStripMenuItem");
            this.genericModemToolStripMenuItem.Click += this.SelectGenericModemInitializationString;
            // 
            // virtualModemToolStripMenuItem
            // 
            this.virtualModemToolStripMenuItem.Name = "virtualModemToolStripMenuItem";
            resources.ApplyResources(this.virtualModemToolStripMenuItem, "virtualModemToolStripMenuItem");
            this.virtualModemToolStripMenuItem.Click += this.SelectVirtualModemInitializationString;
            // 
            // modemToolStripMenuItemSeparator
            // 
            this.modemToolStripMenuItemSeparator.Name = "modemToolStripMenuItemSeparator";
            resources.ApplyResources(this.modemToolStripMenuItemSeparator, "modemToolStripMenuItemSeparator");
            // 
            // comboBoxNetworkId
            // 
            this.comboBoxNetworkId.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxNetworkId, "comboBoxNetworkId");
            this.comboBoxNetworkId.Name = "comboBoxNetworkId";
            // 
            // ServerEditor
            // 
            this.AcceptButton = this.buttonOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.tabControl);
            this.Controls.Add(this.buttonConfigurePlugin);
            this.Controls.Add(this.comboBoxPlugin);
            this.Controls.Add(this.labelPlugin);
            this.Controls.Add(this.textBoxDescription);
            this.Controls.Add(this.labelDescription);
            this.Name = "ServerEditor";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.tabControl.ResumeLayout(false);
            this.tabPageTcp.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPort)).EndInit();
            this.tabPageModem.ResumeLayout(false);
            this.tabPageModem.PerformLayout();
            this.tabPageOH.ResumeLayout(false);
            this.tabPageOH.PerformLayout();
            this.modemContextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Label labelDescription;
        private TextBox textBoxDescription;
        private Label labelPlugin;
        private ComboBox comboBoxPlugin;
        private Button buttonConfigurePlugin;
        private TabControl tabControl;
        private TabPage tabPageTcp;
        private TabPage tabPageModem;
        private Button buttonOk;
        private Button buttonCancel;
        private NumericUpDown numericUpDownPort;
        private Label labelPort;
        private Label labelSerialPort;
        private ComboBox comboBoxSerialPort;
        private Label labelParity;
        private ComboBox comboBoxParity;
        private Label labelBaudRate;
        private ComboBox comboBoxBaudRate;
        private Label labelStopBits;
        private ComboBox comboBoxStopBits;
        private Label labelInitializationStrings;
        private TextBox textBoxInitializationStrings;
        private Button buttonModemTemplates;
        private ContextMenuStrip modemContextMenuStrip;
        private ToolStripMenuItem genericModemToolStripMenuItem;
        private ToolStripSeparator modemToolStripMenuItemSeparator;
        private TabPage tabPageOH;
        private Label label2;
        private Label label1;
        private TextBox tbAppHost;
        private TextBox tbPanelHost;
        private Label labelNetworkId;
        private ToolStripMenuItem virtualModemToolStripMenuItem;
        private ComboBox comboBoxNetworkId;
    }
}
