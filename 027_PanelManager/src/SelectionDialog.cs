/*
 * Lets the user pick a panel model, a firmware entry and a device template from a supplied
 * template array. Loading binds the panel model combo to the PanelModel enum values, and each
 * panel model change rebuilds both the firmware combo and the template list from that choice.
 * Selecting in the template list turns the OK button on or off, and the caller reads the result
 * through the two getters after the dialog closes.
 */
using System;
using System.Windows.Forms;
using Classic.Utilities.Configuration;

internal sealed partial class SelectionDialog : Form
{
  private readonly TemplateInfo[] _deviceList;


  public SelectionDialog(TemplateInfo[] deviceList)
  {
    InitializeComponent();

    _deviceList = deviceList;
  }

  /// <summary>
  /// Returns null when nothing in the template list is a TemplateInfo, such as an empty list.
  /// </summary>
  public string GetSelectedPanelName()
  {
    var model = modelsListBox.SelectedItem as TemplateInfo;

    if (model is null)
    {
      return null;
    }

    return model.GetSource();
  }

  public string GetSelectedFirmware() { return firmwareCombo.SelectedItem.ToString(); }

  private void UpdateMenuItems()
  {
    if (panelModelCombo.SelectedItem is null)
    {
      return;
    }
    var modelName = panelModelCombo.SelectedItem.ToString();

    // Filter models by panel model
    var response = Array.FindAll(_deviceList, item => modelName.Contains(item.Series));

    // Populate the operating model combo box
    firmwareCombo.Items.Clear();
    // The combo shows enum names, so its text parses back to the same PanelModel value.
    var selectedModel = (PanelModel)Enum.Parse(typeof(PanelModel), panelModelCombo.SelectedItem.ToString());
    firmwareCombo.Items.AddRange(PanelModelData.ValueOf(selectedModel).FirmwareList);
    // Selects the last firmware entry, or index -1 when the list is empty.
    firmwareCombo.SelectedIndex = firmwareCombo.Items.Count - 1;

    // Populate the list box
    modelsListBox.Items.Clear();
    modelsListBox.Items.AddRange(response);

    modelsListBox.SelectedIndex = modelsListBox.Items.Count > 0 ? 0 : -1;
  }
  private void OnLoaded(object sender, EventArgs e)
  {
    // Populate the panel model combo box
    panelModelCombo.DataSource = Enum.GetValues(typeof(PanelModel));
    panelModelCombo.SelectedIndex = 0;

    UpdateMenuItems();
  }

  private void OnSelectionChanged(object sender, EventArgs e)
  {
    UpdateMenuItems();
  }

  private void OnModelSelected(object sender, EventArgs e)
  {
    var lb = sender as ListBox;
    // An empty template list leaves nothing to confirm, so OK is disabled.
    if (lb.Items.Count == 0)
    {
      okButton.Enabled = false;
      return;
    }
    if (firmwareCombo.SelectedItem == null && firmwareCombo.Items.Count > 1)
    {
      // Forces the second firmware entry when the list has at least two items.
      firmwareCombo.SelectedIndex = 1;
    }
    okButton.Enabled = true;
    firmwareCombo.Enabled = true;
  }
}
