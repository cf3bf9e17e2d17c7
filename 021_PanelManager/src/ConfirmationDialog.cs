/*
 * Shows a fixed tool-window dialog with captioned device and configuration values and OK/Cancel
 * buttons that close it with the matching DialogResult; the constructor builds the controls, and
 * SetValue and SetStatus then fill in the two value labels.
 */
using System.ComponentModel;
using System.Windows.Forms;

internal sealed class ConfirmationDialog : Form
{
   #region Fields
   private IContainer components;
   private Button buttonOk;
   private Button buttonCancel;
   private Label labelDeviceCaption;
   private Label labelConfigCaption;
   private Label labelDevice;
   private Label labelConfig;
   private GroupBox groupBox;
   #endregion

   #region Constructors
   public ConfirmationDialog()
   {
      InitializeComponent();
   }
   #endregion

   #region Methods
   /// <summary>Sets the device text using the specified text</summary>
   /// <param name="text">The text to set</param>
   public void SetValue(string text) => labelDevice.Text = text;

   /// <summary>Sets the configuration text using the specified text</summary>
   /// <param name="text">The text to set</param>
   public void SetStatus(string text) => labelConfig.Text = text;

   protected override void Dispose(bool disposing)
   {
      if (disposing && components != null)
         components.Dispose();

      base.Dispose(disposing);
   }

   /// <summary>
   /// Text, size and position come from the form's resources; AcceptButton and CancelButton make
   /// Enter answer OK and Escape answer Cancel.
   /// </summary>
   private void InitializeComponent()
   {
      var resources = new ComponentResourceManager(typeof(ConfirmationDialog));
      buttonOk = new Button();
      buttonCancel = new Button();
      labelDeviceCaption = new Label();
      labelConfigCaption = new Label();
      labelDevice = new Label();
      labelConfig = new Label();
      groupBox = new GroupBox();
      SuspendLayout();

      resources.ApplyResources(buttonOk, "buttonOk");
      buttonOk.DialogResult = DialogResult.OK;
      buttonOk.Name = "buttonOk";
      buttonOk.UseVisualStyleBackColor = true;

      resources.ApplyResources(buttonCancel, "buttonCancel");
      buttonCancel.DialogResult = DialogResult.Cancel;
      buttonCancel.Name = "buttonCancel";
      buttonCancel.UseVisualStyleBackColor = true;

      resources.ApplyResources(labelDeviceCaption, "labelDeviceCaption");
      labelDeviceCaption.Name = "labelDeviceCaption";

      resources.ApplyResources(labelConfigCaption, "labelConfigCaption");
      labelConfigCaption.Name = "labelConfigCaption";

      resources.ApplyResources(labelDevice, "labelDevice");
      labelDevice.Name = "labelDevice";

      resources.ApplyResources(labelConfig, "labelConfig");
      labelConfig.Name = "labelConfig";

      resources.ApplyResources(groupBox, "groupBox");
      groupBox.Name = "groupBox";
      groupBox.TabStop = false;

      AcceptButton = buttonOk;
      resources.ApplyResources(this, "$this");
      AutoScaleMode = AutoScaleMode.Font;
      CancelButton = buttonCancel;
      Controls.Add(labelConfig);
      Controls.Add(labelDevice);
      Controls.Add(labelDeviceCaption);
      Controls.Add(labelConfigCaption);
      Controls.Add(buttonCancel);
      Controls.Add(buttonOk);
      Controls.Add(groupBox);
      FormBorderStyle = FormBorderStyle.FixedToolWindow;
      Name = "ConfirmationDialog";
      ResumeLayout(false);
      PerformLayout();
   }
   #endregion
}
