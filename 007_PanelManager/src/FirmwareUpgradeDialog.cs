using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Xml.XPath;

using UdPluginApi.Utilities;
using ZalvaRel.Templates;
using BraleNix.Utilities;

/// <summary> Dialog that allows selection of upgrades. </summary>
/// <remarks>
/// It supports both firmware updates as well as upgrading from one model to another.
/// Only models that have at least one firmware qualifying as an upgrade are listed.
/// The Load button adds an external device file as an extra template.
/// </remarks>
internal sealed partial class FirmwareUpgradeDialog : Form
{
	/// <summary> Protocol of the running firmware (set when the dialog is shown). </summary>
	private ProtocolVersion currentProtocol;

	/// <summary> Running model name. </summary>
	private string modelName;

	/// <summary> Running firmware name. </summary>
	private string firmwareName;

	/// <summary> Requested model, if any. </summary>
	private string requestedModel;

	/// <summary> Minimum protocol a firmware must have to be listed. </summary>
	private ProtocolVersion protocol;

	/// <summary> Panel index used to choose the default template. </summary>
	private int panelIndex;

	/// <summary> Panel defaults mapping from panel index to template name. </summary>
	private static readonly IDictionary<int, string> MODE_NAMES = PanelModelData.LoadPanelDefaultsMapping();

	private readonly IUdFailureLog failureLog;
	private readonly IUdScrambler scrambler;
	private readonly IUdDeviceTemplateProvider provider;

	#region Properties

	/// <summary> Gets or sets the running model name. </summary>
	/// <value> Model name. </value>
	internal string ModelName
	{
		get => modelName;
		set => modelName = value;
	}

	/// <summary> Gets or sets the running firmware name. </summary>
	/// <value> Firmware name. </value>
	internal string FirmwareName
	{
		get => firmwareName;
		set => firmwareName = value;
	}

	/// <summary> Gets or sets the requested model. </summary>
	/// <value> Requested model, or <c>null</c> if none. </value>
	internal string RequestedModel
	{
		get => requestedModel;
		set => requestedModel = value;
	}

	/// <summary> Gets or sets the minimum protocol. </summary>
	/// <value> Minimum protocol of a listed firmware. </value>
	internal ProtocolVersion Protocol
	{
		get => protocol;
		set => protocol = value;
	}

	/// <summary> Gets or sets the panel index. </summary>
	/// <value> Panel index. </value>
	internal int PanelIndex
	{
		get => panelIndex;
		set => panelIndex = value;
	}

	/// <summary> Gets the selected model. </summary>
	/// <value> Selected model. </value>
	internal string SelectedModel => newModelText.SelectedItem?.ToString();

	/// <summary> Gets the selected firmware. </summary>
	/// <value> Selected firmware. </value>
	internal string SelectedFirmware => newRevisionText.SelectedItem?.ToString();

	/// <summary> Gets a value indicating whether the upgrade is enabled. </summary>
	/// <value> <c>true</c> if upgrade is set; otherwise, <c>false</c> . </value>
	internal bool IsOverrideEnabled => setUpgrade.Checked;

	/// <summary> Gets the current failure log. </summary>
	/// <value> Failure log. </value>
	private IUdFailureLog Log => failureLog;

	/// <summary> Gets the scrambler. </summary>
	/// <value> Scrambler. </value>
	private IUdScrambler Scrambler => scrambler;

	/// <summary> Gets the device template provider. </summary>
	/// <value> Provider. </value>
	private IUdDeviceTemplateProvider Provider => provider;

	#endregion
	/// <summary> Constructor. </summary>
	/// <param name="log">      Failure log. </param>
	/// <param name="scrambler">Scrambler. </param>
	/// <param name="provider"> The provider. </param>
	internal FirmwareUpgradeDialog(IUdFailureLog log, IUdScrambler scrambler, IUdDeviceTemplateProvider provider)
	{
		this.failureLog = log;
		this.scrambler = scrambler;
		this.provider = provider;
		this.InitializeComponent();
	}

	/// <summary> Gets an <see cref="XPathDocument"/> for the selected template. </summary>
	/// <returns> XML of the selected template, or <c>null</c> if none is selected. </returns>
	internal XPathDocument GetSelectedTemplateDocument()
	{
		switch (newXmlText.SelectedItem)
		{
			// A loaded external file already carries its parsed document. A built-in template is
			// read for the selected firmware, and that stream is closed once parsed.
			case ComboTemplateItem item: return item.GetDocument();
			case DeviceTemplate template:
				using (var xml = template.OpenTemplate(SelectedFirmware))
				{
					return new XPathDocument(xml);
				}
			default: return null;
		}
	}

	#region Accessors

	/// <summary> Gets a value indicating whether the firmware is an upgrade for the model. </summary>
	/// <param name="model">    Candidate model. </param>
	/// <param name="firmware"> Candidate firmware. </param>
	/// <returns>
	/// <c>true</c> if the firmware is an upgrade; otherwise, <c>false</c> .
	/// </returns>
	private bool IsUpgrade(PanelModel model, string firmware)
	{
		ProtocolVersion protocolVersion = new PanelVersion(firmware).Protocol;
		bool isAtLeastProtocol = protocolVersion >= this.Protocol;
		// Upgrading within the same model needs a strictly newer protocol. Moving to another model
		// also accepts the same protocol, so a model change alone counts as an upgrade.
		bool isNewer = string.Equals(this.ModelName, model.ToString(), StringComparison.Ordinal) ? protocolVersion > this.currentProtocol : protocolVersion >= this.currentProtocol;
		// The model's own upgrade check runs only when no model was requested and the protocol
		// differs. A requested model, or an equal protocol, skips it and is allowed.
		bool isAllowed = (this.RequestedModel != null || protocolVersion == this.currentProtocol) || PanelModelData.ValueOf(model).CheckForUpgrade(this.FirmwareName, firmware, null);

		return isAtLeastProtocol && isNewer && isAllowed;
	}

	/// <summary> Gets a value indicating whether the model has any firmware that is an upgrade. </summary>
	/// <param name="model"> Candidate. </param>
	/// <returns> True if upgrade is possible in current state. </returns>
	private bool IsCurrentUpgrade(PanelModel model)
	{
		var context = new ModelFilterContext();
		context.Owner = this;
		context.Model = model;
		// A model qualifies as soon as one firmware in its list passes the filter. A model with an
		// empty firmware list never qualifies.
		return PanelModelData.ValueOf(context.Model).FirmwareList.Any(context.CanUpgradeTo);
	}

	/// <summary> Gets a list of current upgrades of the requested model. </summary>
	/// <param name="model"> Model to upgrade. </param>
	/// <returns> Current upgrades. </returns>
	private IEnumerable<PanelModel> GetCurrentUpgrades(PanelModel model) => PanelModelData.ValueOf(model).UpgradeList.Where(IsCurrentUpgrade);

	/// <summary> Populates the upgrade models list. </summary>
	private void UpdateUpgradeModels()
	{
		try
		{
			// Enum.Parse throws if the name is not a PanelModel member. The catch below then logs
			// it and turns the upgrade option off instead of failing the dialog.
			PanelModel targetModel = (PanelModel)Enum.Parse(typeof(PanelModel), this.RequestedModel ?? this.ModelName);
			IList<PanelModel> lstUpgradeModels = this.GetCurrentUpgrades(targetModel).ToList();
			if (lstUpgradeModels.Count > 0)
			{
				this.newModelText.DataSource = lstUpgradeModels;
				// A requested model forces upgrade mode on and locks the checkbox. Only then is
				// loading an external device file offered.
				this.setUpgrade.Checked = this.RequestedModel != null;
				this.setUpgrade.Enabled = this.RequestedModel == null;
				this.loadButton.Enabled = this.RequestedModel != null;

				// This fills the firmware and template lists before UpdateControls runs.
				// UpdateControls then sets the model index to 0, which fires the selection handler
				// again and refills the lists for the first listed model.
				this.PopulateFirmwareLists(this.RequestedModel ?? lstUpgradeModels[0].ToString());
			}
			else
			{
				this.setUpgrade.Checked = false;
				this.setUpgrade.Enabled = false;
			}
		}
		catch (Exception ex)
		{

			if (this.Log.LogOn)
			{
				this.Log.Write(string.Format(StringTable.ki(-700313116), ex));
			}
			this.setUpgrade.Checked = false;
			this.setUpgrade.Enabled = false;
		}
	}


	/// <summary> Populates the firmware version and template lists. </summary>
	/// <param name="selected"> The model to list firmware and templates for. </param>
	private void PopulateFirmwareLists(string selected)
	{
		var context = new SelectedPanelContext();
		context.Owner = this;
		context.ModelText = selected;
		context.Model = (PanelModel)Enum.Parse(typeof(PanelModel), context.ModelText);
		this.newRevisionText.DataSource = PanelModelData.ValueOf(context.Model).FirmwareList.Where(context.CanUpgradeTo).ToArray();
		// Index 0 requires at least one firmware to pass the filter. An empty array makes this
		// assignment throw.
		this.newRevisionText.SelectedIndex = 0;

		DeviceTemplate[] list = Array.FindAll(DeviceTemplate.GetAllTemplates(), context.IsModelTemplate);
		this.newXmlText.DataSource = list;
		// GetXmlDefault falls back to 0, so with no templates this assignment fails the same way.
		this.newXmlText.SelectedIndex = this.GetXmlDefault(list);
	}

	/// <summary> Gets the default index for the given template candidates. </summary>
	/// <param name="list"> The candidates. </param>
	/// <returns> Default index. </returns>
	private int GetXmlDefault(DeviceTemplate[] list)
	{
		// If the panel index has no entry, or no template matches the mapped name, the first
		// template is the default.
		if (MODE_NAMES.TryGetValue(this.PanelIndex, out string targetName))
		{
			for (int i = 0; i < list.Length; i++)
			{
				DeviceTemplate item = list[i];
				// This comparison is ordinal and case-sensitive, so the mapped name must match the
				// template name exactly.
				if (string.Equals(targetName, item.GetName()))
				{
					return i;
				}
			}
		}
		return 0;
	}

	/// <summary> Enables or disables controls based on upgrade mode. </summary>
	private void UpdateControls()
	{
		// Unchecking only clears the revision and template lists. The model list keeps its data
		// source, so checking again can select index 0 without being repopulated.
		if (this.setUpgrade.Checked)
		{
			this.newModelText.Enabled = true;
			this.newRevisionText.Enabled = true;
			this.newXmlText.Enabled = true;
			this.newModelText.SelectedIndex = 0;
		}
		else
		{
			this.newModelText.Enabled = false;
			// Setting the index to -1 makes the combo text empty, and the selection handler skips
			// the refill on empty text.
			this.newModelText.SelectedIndex = -1;
			this.newRevisionText.Enabled = false;
			this.newRevisionText.DataSource = null;
			this.newXmlText.Enabled = false;
			this.newXmlText.DataSource = null;
		}
	}

	#endregion
	#region Evento
	/// <summary> Event handler. Called by setUpgrade for checked changed. </summary>
	/// <param name="sender"> Source of the event. </param>
	/// <param name="e">      Event information. </param>
	private void SetUpgrade_CheckedChanged(object sender, EventArgs e) => this.UpdateControls();

	/// <summary>
	/// Event handler. Called by newModelText for selected index changed.
	/// </summary>
	/// <param name="sender"> Source of the event. </param>
	/// <param name="e">      Event information. </param>
	private void NewModelText_SelectedValueChanged(object sender, EventArgs e)
	{
		// The handler reads the combo Text and not the SelectedItem. It therefore depends on the
		// displayed text being the enum name that PopulateFirmwareLists parses.
		string text = (sender as ComboBox).Text;
		if (!string.IsNullOrEmpty(text))
		{
			this.PopulateFirmwareLists(text);
		}
	}

	/// <summary>
	/// Event handler. Called by FirmwareUpgradeDialog for shown events.
	/// </summary>
	/// <param name="sender"> Source of the event. </param>
	/// <param name="e">      Event information. </param>
	private void FirmwareUpgradeDialog_Shown(object sender, EventArgs e)
	{
		// With a requested model the running protocol becomes the default value, so the protocol
		// comparisons in IsUpgrade are made against that default rather than the running firmware.
		this.currentProtocol = this.RequestedModel == null ? new PanelVersion(this.FirmwareName).Protocol : default(ProtocolVersion);
		this.label4.Text = this.ModelName;
		this.label7.Text = this.FirmwareName;

		this.UpdateUpgradeModels();
		this.UpdateControls();
	}

	/// <summary> Event handler for load push button. </summary>
	/// <param name="sender"> Source of the event. </param>
	/// <param name="e">      Event instance containing the event data. </param>
	private void LoadButton_Click(object sender, EventArgs e)
	{
		var context = new FileDialogContext();
		context.Owner = this;
		using (context.FileDialog = new OpenFileDialog())
		{
			context.FileDialog.Filter = StringTable.ki(-700313522);
			context.FileDialog.FilterIndex = 1;
			context.FileDialog.FileOk += context.CheckFirmwareFile;

			if (context.FileDialog.ShowDialog() == DialogResult.OK)
			{
				this.LoadFile(context.FileDialog.FileName);
			}
		}
	}

	/// <summary> Determines if a file is a factory firmware. </summary>
	/// <param name="fileName"> Firmware file name. </param>
	/// <returns> True if file is firmware, false otherwise. </returns>
	private bool IsFirmwareFile(string fileName)
	{
		try
		{
			using (var fileStream = File.OpenRead(fileName))
			{
				return IsFirmware(fileStream);
			}
		}
		catch (Exception)
		{
			return false;
		}
	}

	/// <summary> Determines if a stream is a factory firmware. </summary>
	/// <param name="stream"> Stream of possible firmware. </param>
	/// <returns> True if file is firmware, false otherwise. </returns>
	private bool IsFirmware(Stream stream) => string.Equals(BraleNix.PanelManager.PanelManager.ProbeNativeFile(this.Log, this.Scrambler, this.Provider, stream), StringTable.ki(-700305753), StringComparison.Ordinal);

	/// <summary> Loads the given file. </summary>
	/// <param name="filename"> Firmware file path. </param>
	private void LoadFile(string filename)
	{
		var context = new UpgradeContext();
		context.Owner = this;
		XPathDocument doc;
		try
		{
			using (var stream = new MemoryStream())
			{
				using (var fileStream = File.OpenRead(filename))
				{
					fileStream.Seek(0, SeekOrigin.Begin);
					BraleNix.PanelManager.PanelManager.LoadDevice(this.Log, this.Scrambler, fileStream, stream);
				}
				// LoadDevice leaves the memory stream positioned at its end. Rewinding is needed,
				// or the XPathDocument would read nothing.
				stream.Seek(0, SeekOrigin.Begin);
				doc = new XPathDocument(stream);
				context.Panel = BraleNix.PanelManager.PanelManager.ExportToLatestDatabase(this.Provider, doc.CreateNavigator(), null, false);
			}
		}
		catch (Exception ex)
		{
			MessageBox.Show(ex.Message);
			return;
		}
		// A null panel means the file parsed as XML but was not recognised as a device.
		if (context.Panel == null)
		{
			MessageBox.Show(FormatHelper.dp());
			return;
		}
		// The loaded model must already be one of the listed upgrade targets. A model list without
		// the IList set in UpdateUpgradeModels has no targets.
		if (!Enum.TryParse(context.Panel.GetModel(), out context.Model) || !(this.newModelText.DataSource is IList<PanelModel> upgradeModels) || !upgradeModels.Contains(context.Model))
		{
			MessageBox.Show(string.Format(FormatHelper.dr(), context.Panel.GetModel()));
			return;
		}
		if (!this.IsUpgrade(context.Model, context.Panel.GetFirmwareVersion()))
		{
			MessageBox.Show(string.Format(FormatHelper.dq(), context.Panel.GetFirmwareVersion()));
			return;
		}
		context.Version = new PanelVersion(context.Panel.GetFirmwareVersion());
		string upgradeVersion = PanelModelData.ValueOf(context.Model).FirmwareList.Where(context.CanUpgradeTo).FirstOrDefault(context.IsLoadedVersion);
		// Selecting the model fires the selection handler, which rebuilds the revision and
		// template lists. The revision and template choices below must therefore be set after this
		// line or they are overwritten.
		this.newModelText.SelectedItem = context.Model;
		// If no firmware matches, upgradeVersion is null and the revision combo keeps whatever
		// selection it has.
		this.newRevisionText.SelectedItem = upgradeVersion;
		DeviceTemplate externalDevice = new ComboTemplateItem(this.newXmlText, filename, doc);
		// The external file is appended after the filtered built-in templates and selected as the
		// last entry, so it becomes the default template.
		DeviceTemplate[] source = Array.FindAll(DeviceTemplate.GetAllTemplates(), context.IsModelTemplate).Concat(Enumerable.Repeat(externalDevice, 1)).ToArray();
		this.newXmlText.DataSource = source;
		this.newXmlText.SelectedIndex = source.Length - 1;
	}

	#endregion
	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
	/// <param name="disposing"> True if managed resources should be disposed; otherwise, false. </param>
	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	#region Windows Form Designer generated code

	private System.ComponentModel.IContainer components;
	private System.Windows.Forms.Button okButton;
	private System.Windows.Forms.Button cancelButton;
	private System.Windows.Forms.ComboBox newModelText;
	private System.Windows.Forms.ComboBox newRevisionText;
	private System.Windows.Forms.GroupBox upgradeGroup;
	private System.Windows.Forms.Label label6;
	private System.Windows.Forms.Label label3;
	private System.Windows.Forms.CheckBox setUpgrade;
	private System.Windows.Forms.Label label1;
	private System.Windows.Forms.Label label2;
	private System.Windows.Forms.Label label4;
	private System.Windows.Forms.Label label7;
	private System.Windows.Forms.GroupBox metaGroup;
	private System.Windows.Forms.ComboBox newXmlText;
	private System.Windows.Forms.Label label5;
	private System.Windows.Forms.Button loadButton;
	private System.Windows.Forms.ToolTip toolTip1;

	private void InitializeComponent()
	{
		this.components = new System.ComponentModel.Container();
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FirmwareUpgradeDialog));
		this.okButton = new System.Windows.Forms.Button();
		this.cancelButton = new System.Windows.Forms.Button();
		this.newModelText = new System.Windows.Forms.ComboBox();
		this.newRevisionText = new System.Windows.Forms.ComboBox();
		this.upgradeGroup = new System.Windows.Forms.GroupBox();
		this.loadButton = new System.Windows.Forms.Button();
		this.label5 = new System.Windows.Forms.Label();
		this.newXmlText = new System.Windows.Forms.ComboBox();
		this.label6 = new System.Windows.Forms.Label();
		this.label3 = new System.Windows.Forms.Label();
		this.setUpgrade = new System.Windows.Forms.CheckBox();
		this.label1 = new System.Windows.Forms.Label();
		this.label2 = new System.Windows.Forms.Label();
		this.label4 = new System.Windows.Forms.Label();
		this.label7 = new System.Windows.Forms.Label();
		this.metaGroup = new System.Windows.Forms.GroupBox();
		this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
		this.upgradeGroup.SuspendLayout();
		this.SuspendLayout();
		//
		// okButton
		//
		this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
		resources.ApplyResources(this.okButton, "okButton");
		this.okButton.Name = "okButton";
		this.okButton.UseVisualStyleBackColor = true;
		//
		// cancelButton
		//
		resources.ApplyResources(this.cancelButton, "cancelButton");
		this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		this.cancelButton.Name = "cancelButton";
		this.cancelButton.UseVisualStyleBackColor = true;
		//
		// newModelText
		//
		this.newModelText.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.newModelText.FormattingEnabled = true;
		resources.ApplyResources(this.newModelText, "newModelText");
		this.newModelText.Name = "newModelText";
		this.newModelText.SelectedIndexChanged += new System.EventHandler(this.NewModelText_SelectedValueChanged);
		//
		// newRevisionText
		//
		this.newRevisionText.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.newRevisionText.FormattingEnabled = true;
		resources.ApplyResources(this.newRevisionText, "newRevisionText");
		this.newRevisionText.Name = "newRevisionText";
		//
		// upgradeGroup
		//
		resources.ApplyResources(this.upgradeGroup, "upgradeGroup");
		this.upgradeGroup.Controls.Add(this.loadButton);
		this.upgradeGroup.Controls.Add(this.label5);
		this.upgradeGroup.Controls.Add(this.newXmlText);
		this.upgradeGroup.Controls.Add(this.label6);
		this.upgradeGroup.Controls.Add(this.label3);
		this.upgradeGroup.Controls.Add(this.newRevisionText);
		this.upgradeGroup.Controls.Add(this.newModelText);
		this.upgradeGroup.Name = "upgradeGroup";
		this.upgradeGroup.TabStop = false;
		//
		// loadButton
		//
		resources.ApplyResources(this.loadButton, "loadButton");
		this.loadButton.Name = "loadButton";
		this.toolTip1.SetToolTip(this.loadButton, resources.GetString("loadButton.ToolTip"));
		this.loadButton.UseVisualStyleBackColor = true;
		this.loadButton.Click += new System.EventHandler(this.LoadButton_Click);
		//
		// label5
		//
		resources.ApplyResources(this.label5, "label5");
		this.label5.Name = "label5";
		//
		// newXmlText
		//
		this.newXmlText.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.newXmlText.FormattingEnabled = true;
		resources.ApplyResources(this.newXmlText, "newXmlText");
		this.newXmlText.Name = "newXmlText";
		//
		// label6
		//
		resources.ApplyResources(this.label6, "label6");
		this.label6.Name = "label6";
		//
		// label3
		//
		resources.ApplyResources(this.label3, "label3");
		this.label3.Name = "label3";
		//
		// setUpgrade
		//
		resources.ApplyResources(this.setUpgrade, "setUpgrade");
		this.setUpgrade.Name = "setUpgrade";
		this.setUpgrade.UseVisualStyleBackColor = true;
		this.setUpgrade.CheckedChanged += new System.EventHandler(this.SetUpgrade_CheckedChanged);
		//
		// label1
		//
		resources.ApplyResources(this.label1, "label1");
		this.label1.Name = "label1";
		//
		// label2
		//
		resources.ApplyResources(this.label2, "label2");
		this.label2.Name = "label2";
		//
		// label4
		//
		resources.ApplyResources(this.label4, "label4");
		this.label4.Name = "label4";
		//
		// label7
		//
		resources.ApplyResources(this.label7, "label7");
		this.label7.Name = "label7";
		//
		// metaGroup
		//
		resources.ApplyResources(this.metaGroup, "metaGroup");
		this.metaGroup.Name = "metaGroup";
		this.metaGroup.TabStop = false;
		//
		// FirmwareUpgradeDialog
		//
		resources.ApplyResources(this, "$this");
		this.AcceptButton = this.okButton;
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.CancelButton = this.cancelButton;
		this.Controls.Add(this.label7);
		this.Controls.Add(this.label4);
		this.Controls.Add(this.label1);
		this.Controls.Add(this.label2);
		this.Controls.Add(this.setUpgrade);
		this.Controls.Add(this.upgradeGroup);
		this.Controls.Add(this.cancelButton);
		this.Controls.Add(this.okButton);
		this.Controls.Add(this.metaGroup);
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.Name = "UpgradeSelectionDialog";
		this.Shown += new System.EventHandler(this.FirmwareUpgradeDialog_Shown);
		this.upgradeGroup.ResumeLayout(false);
		this.upgradeGroup.PerformLayout();
		this.ResumeLayout(false);
		this.PerformLayout();
	}

	#endregion

	/// <summary> State for filtering the firmware of a model. </summary>
	private sealed partial class ModelFilterContext
	{
		public PanelModel Model;
		public FirmwareUpgradeDialog Owner;
	}

	/// <summary> State for filling the lists of the selected model. </summary>
	private sealed partial class SelectedPanelContext
	{
		public FirmwareUpgradeDialog Owner;
		public PanelModel Model;
		public string ModelText;
	}

	/// <summary> State for the load file dialog. </summary>
	private sealed partial class FileDialogContext
	{
		public FirmwareUpgradeDialog Owner;
		public OpenFileDialog FileDialog;
	}

	/// <summary> Template item loaded from an external file, shown in a combo box. </summary>
	private sealed partial class ComboTemplateItem : DeviceTemplate
	{
		readonly ComboBox comboBox;
		readonly XPathDocument document;
		/// <summary>
		/// The path is passed as both of the first two base arguments.
		/// </summary>
		internal ComboTemplateItem(ComboBox comboBox, String path, XPathDocument document) : base(path, path, null)
		{
			this.comboBox = comboBox;
			this.document = document;
		}

		/// <summary>
		/// The display text is computed from the combo's current client size and font. A resize or
		/// font change can therefore change what the item shows.
		/// </summary>
		public override string ToString() => ShortenToFit(GetContent(), this.comboBox.ClientRectangle.Size, this.comboBox.Font);
	}

	/// <summary> State for applying a loaded device file. </summary>
	private sealed partial class UpgradeContext
	{
		public FirmwareUpgradeDialog Owner;
		public PanelModel Model;
		public PanelVersion Version;
		public LoadedPanel Panel;
	}
}
