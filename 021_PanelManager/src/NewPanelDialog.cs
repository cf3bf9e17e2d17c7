using System;
using System.Windows.Forms;
using SYTELOR.Utilities.Configuration;

/// <summary>
/// OK/Cancel form to pick the model and firmware version of a new panel; the versions offered are
/// those the chosen model's definition lists.
/// </summary>
internal sealed class NewPanelDialog : Form
{
   #region Fields
   private readonly ComboBox comboModel = new ComboBox();
   private readonly ComboBox comboVersion = new ComboBox();
   private readonly Button buttonOk = new Button();
   private readonly Button buttonCancel = new Button();
   #endregion

   #region Constructors
   public NewPanelDialog()
   {
      comboModel.DropDownStyle = ComboBoxStyle.DropDownList;
      comboModel.SetBounds(12, 12, 200, 21);
      comboVersion.DropDownStyle = ComboBoxStyle.DropDownList;
      comboVersion.SetBounds(12, 42, 200, 21);
      buttonOk.Text = ResourceStrings.GetOkCaption();
      buttonOk.DialogResult = DialogResult.OK;
      buttonOk.SetBounds(56, 76, 75, 23);
      buttonCancel.Text = ResourceStrings.GetCancelCaption();
      buttonCancel.DialogResult = DialogResult.Cancel;
      buttonCancel.SetBounds(137, 76, 75, 23);
      AcceptButton = buttonOk;
      CancelButton = buttonCancel;
      ClientSize = new System.Drawing.Size(224, 111);
      FormBorderStyle = FormBorderStyle.FixedDialog;
      StartPosition = FormStartPosition.CenterParent;
      MinimizeBox = false;
      MaximizeBox = false;
      Controls.AddRange(new Control[] { comboModel, comboVersion, buttonOk, buttonCancel });

      comboModel.SelectedIndexChanged += OnModelChanged;
      comboModel.Items.AddRange(Enum.GetNames(typeof(PanelModel)));
      if (comboModel.Items.Count > 0)
         comboModel.SelectedIndex = 0;
   }
   #endregion

   #region Methods
   /// <summary>Gets the name of the chosen model</summary>
   public string GetSelectedModel() => comboModel.SelectedItem as string;

   /// <summary>Gets the chosen firmware version</summary>
   public string GetSelectedVersion() => comboVersion.SelectedItem as string;

   private void OnModelChanged(object sender, EventArgs e)
   {
      comboVersion.Items.Clear();
      var model = (PanelModel)Enum.Parse(typeof(PanelModel), GetSelectedModel());
      comboVersion.Items.AddRange(PanelModelData.ValueOf(model).FirmwareList);
      if (comboVersion.Items.Count > 0)
         comboVersion.SelectedIndex = comboVersion.Items.Count - 1;
   }
   #endregion
}
