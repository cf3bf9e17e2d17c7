// Joined from the EvteTix panel manager (015 UpgradeSelectionForm.cs) into the IXRIREL family.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using IXRIREL.Utilities;
using UdPluginApi.Utilities;

internal sealed partial class UpgradeSelectionForm : Form
{
    private readonly IUdFailureLog _failureLog;
    private int _fromProtocol;
    private string _fromModel;
    private string _fromFirmware;
    private string _requestedModel;
    private int _minProtocol;

    internal UpgradeSelectionForm(IUdFailureLog failureLog)
    {
        _failureLog = failureLog;
        InitializeComponent();
    }

    internal string GetCurrentModelName()
    {
        return _fromModel;
    }

    internal void SetCurrentModelName(string value)
    {
        _fromModel = value;
    }

    internal string GetCurrentVersion()
    {
        return _fromFirmware;
    }

    internal void SetCurrentVersion(string value)
    {
        _fromFirmware = value;
    }

    internal string GetRequestedModelName()
    {
        return _requestedModel;
    }

    internal void SetRequestedModelName(string value)
    {
        _requestedModel = value;
    }

    internal int GetMinimumProtocol()
    {
        return _minProtocol;
    }

    internal void SetMinimumProtocol(int value)
    {
        _minProtocol = value;
    }

    internal string GetSelectedModelName()
    {
        if (PanelModelList.SelectedItem == null)
        {
            return null;
        }
        return PanelModelList.SelectedItem.ToString();
    }

    internal string GetSelectedFirmwareName()
    {
        if (PanelFirmwareList.SelectedItem == null)
        {
            return null;
        }
        return PanelFirmwareList.SelectedItem.ToString();
    }

    internal ConfigSource GetSelectedVersion()
    {
        return PanelTypeMultiCombo.SelectedItem as ConfigSource;
    }

    internal bool IsUpgradeChecked()
    {
        return upgMultiCheck.Checked;
    }

    private bool CanUpgradeTo(PanelModel panelModel, string firmware)
    {
        // Protocol is read from the firmware string itself, so every candidate version is judged
        // by its own protocol number, not by the panel's current one.
        int panelProtocol = new PanelVersion(firmware).Protocol.GetValueOrDefault();
        bool protocolOk = panelProtocol >= GetMinimumProtocol();

        // Upgrades can either be to a different model, in which case the protocol just needs to be >= the from firmware
        // or they can be to the same model in which case the protocol needs to be > the from firmware
        bool upgradeOk = string.Equals(GetCurrentModelName(), panelModel.ToString()) ? (panelProtocol > _fromProtocol) : (panelProtocol >= _fromProtocol);

        // Finally check to see if we can upgrade based on the default protocol rules for this panel model
        bool valueCheckOk = GetRequestedModelName() != null || (panelProtocol == _fromProtocol) || PanelModelData.ValueOf(panelModel).CheckForUpgrade(GetCurrentVersion(), firmware, null);
        // All three rules must hold; any single one failing hides that firmware from both the
        // model and firmware lists.
        return protocolOk && upgradeOk && valueCheckOk;
    }

    private IEnumerable<PanelModel> UpgradeList(PanelModel panelModel)
    {
        return PanelModelData.ValueOf(panelModel).UpgradeList.Where(CanUpgrade);
    }

    private void FillPanelModelList()
    {
        try
        {
            // Parsing the requested model when one is set means the upgrade list comes from that
            // model's data instead of the current model's; an unknown name throws and lands in the
            // catch below.
            PanelModel panelModel = (PanelModel)Enum.Parse(typeof(PanelModel), GetRequestedModelName() ?? GetCurrentModelName());
            var modelUpgradeList = PanelModelData.ValueOf(panelModel).UpgradeList;
            var upgradableModels = UpgradeList(panelModel).ToList();
            // Models with no acceptable firmware are dropped by CanUpgrade, so an empty list means
            // nothing can be upgraded and the checkbox is locked off.
            if (upgradableModels.Count > 0)
            {
                PanelModelList.DataSource = upgradableModels;
                // A requested model forces the upgrade on and stops the user unticking it.
                upgMultiCheck.Checked = GetRequestedModelName() != null;
                upgMultiCheck.Enabled = GetRequestedModelName() == null;
                string firstPanelModel = GetRequestedModelName() ?? upgradableModels[0].ToString();
                FillFirmwareList(firstPanelModel);
            }
            else
            {
                upgMultiCheck.Checked = false;
                upgMultiCheck.Enabled = false;
            }

        }
        catch (Exception e)
        {
            if (_failureLog.LogOn)
            {
                _failureLog.Write(string.Format("Error loading upgrade configuration, the list might be empty (error: {0})", e));
            }
            upgMultiCheck.Checked = false;
            upgMultiCheck.Enabled = false;
        }
    }

    private void FillFirmwareList(String element)
    {
        FirmwareListContext context = new FirmwareListContext();
        context.owner = this;
        context.modelName = element;
        context.model = (PanelModel)Enum.Parse(typeof(PanelModel), context.modelName);
        PanelFirmwareList.DataSource = PanelModelData.ValueOf(context.model).FirmwareList.Where<string>(context.AllowsUpgradeTo).ToArray();
        // Index 0 throws if the filtered firmware list is empty, which CanUpgrade is meant to rule
        // out for listed models.
        PanelFirmwareList.SelectedIndex = 0;
        PanelTypeMultiCombo.DataSource = Array.FindAll<ConfigSource>(ConfigSource.GetAll(), context.IsOfModel);
        PanelTypeMultiCombo.SelectedIndex = 0;
    }

    private void UpgMultiCheck_CheckedChanged(object sender, EventArgs e)
    {
        if (!this.upgMultiCheck.Checked)
        {
            this.PanelModelList.Enabled = false;
            // Clearing the selections and data sources makes the selected model, firmware and
            // version getters return null while the upgrade is off.
            this.PanelModelList.SelectedIndex = -1;
            this.PanelFirmwareList.Enabled = false;
            this.PanelFirmwareList.DataSource = null;
            this.PanelTypeMultiCombo.Enabled = false;
            this.PanelTypeMultiCombo.DataSource = null;
        }
        else
        {
            this.PanelModelList.Enabled = true;
            this.PanelFirmwareList.Enabled = true;
            this.PanelTypeMultiCombo.Enabled = true;
            // Reselecting the first model refills the firmware and version lists through
            // ModelList_SelectedIndexChanged.
            this.PanelModelList.SelectedIndex = 0;
        }
    }

    private void ModelList_SelectedIndexChanged(object sender, EventArgs e)
    {
        string selectedItem = ((ComboBox)sender).Text;
        // Text is empty while the selection is cleared, so no refill is attempted then.
        if (!string.IsNullOrEmpty(selectedItem))
        {
            FillFirmwareList(selectedItem);
        }
    }

    private void FormShown(object sender, EventArgs e)
    {
        // With a requested model set, the from-protocol is 0, so any protocol satisfies the
        // same-model and cross-model comparisons in CanUpgradeTo; it must be set before
        // FillPanelModelList, which relies on it.
        _fromProtocol = (GetRequestedModelName() == null) ? new PanelVersion(GetCurrentVersion()).Protocol.GetValueOrDefault() : 0;
        toFirmwareLbl.Text = GetCurrentModelName();
        fromFirmwareLbl.Text = GetCurrentVersion();
        FillPanelModelList();
        // Called by hand because setting Checked during the fill raises CheckedChanged only when
        // the value actually changes; this makes the enabled state and selections always match the
        // checkbox.
        UpgMultiCheck_CheckedChanged(sender, e);
    }

    private bool CanUpgrade(PanelModel panelModel)
    {
        ModelFirmwareFilter filter = new ModelFirmwareFilter();
        filter.owner = this;
        filter.model = panelModel;
        return PanelModelData.ValueOf(filter.model).FirmwareList.Any(filter.AllowsUpgradeTo);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #endregion

    private sealed partial class ModelFirmwareFilter
    {
        public PanelModel model;
        public UpgradeSelectionForm owner;
    }

    private sealed partial class FirmwareListContext
    {
        public UpgradeSelectionForm owner;
        public PanelModel model;
        public string modelName;
    }
}
