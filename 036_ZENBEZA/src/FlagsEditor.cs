/// <summary>
/// Edits an integer bit mask as a drop-down checked list of the property type's enum names, where
/// item i stands for bit i counted from the least significant end. EditValue checks the items that
/// match the incoming value and shows the list. It rebuilds a mask from the checks only if
/// OnSelectedValueChanged set valueChanged during that drop-down, then resets the flag for the next
/// edit.
/// </summary>
internal sealed class FlagsEditor : ZalvaRel.Configuration.UITypeEditorDisplay {
  private bool valueChanged;

  private ZalvaRel.Configuration.GetTextDelegate getText;

  public FlagsEditor() : base() { }

  public override void PaintValue(System.Drawing.Design.PaintValueEventArgs e) { }

  public override bool GetPaintValueSupported(System.ComponentModel.ITypeDescriptorContext context) {
    return false;
  }

  public override bool IsDropDownResizable {
    get {
      return true;
    }
  }

  public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context) {
    // Without a context, no drop-down is offered.
    return context == null ? System.Drawing.Design.UITypeEditorEditStyle.None : System.Drawing.Design.UITypeEditorEditStyle.DropDown;
  }

  [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
  public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value) {
    var editorService = (System.Windows.Forms.Design.IWindowsFormsEditorService) provider.GetService(typeof(System.Windows.Forms.Design.IWindowsFormsEditorService));
    if (editorService != null) {
      var listBox = new System.Windows.Forms.CheckedListBox();
      listBox.Height = 230;
      listBox.SelectedValueChanged += this.OnSelectedValueChanged;
      if ((context == null || (provider == null || context.Instance == null))) {
        return base.EditValue(provider, value);
      }
      string binary;
      // Bit positions follow the order of the enum names, not the enum's numeric values.
      var names = System.Enum.GetNames(context.PropertyDescriptor.PropertyType);
      listBox.Items.AddRange(names);
      listBox.CheckOnClick = true;
      int mask;
      if ((value != null && int.TryParse(value.ToString(), out mask))) {
        // The out-of-range warning does not stop the edit, and the mask is still applied below.
        if (((mask < 0) || (mask > 65535))) {
          var message = new
          {
            Text = ZENBEZA.Config.CultureResources.GetString("InvalidMask"),
            Caption = string.Empty,
            Button = System.Windows.Forms.MessageBoxButtons.OK,
            Icon = System.Windows.Forms.MessageBoxIcon.Hand
          }
          ;
          var result = System.Windows.Forms.MessageBox.Show(message.Text, message.Caption, message.Button, message.Icon);
        }
        if ((mask > 0)) {
          binary = System.Convert.ToString(mask, 2);
          int index = 0;
          int position;
          // Reads the binary string from its last character, so mask 5 gives "101" and checks
          // items 0 and 2; set bits beyond the item count are ignored.
          for (position = (binary.Length - 1); (position >= 0); position--) {
            if ((binary[position] == '1' && index < listBox.Items.Count)) {
              listBox.SetItemCheckState(index, System.Windows.Forms.CheckState.Checked);
            }
            index += 1;
          }
        }
      }
      editorService.DropDownControl(listBox);
      string bits = string.Empty;
      int item;
      for (item = 0; (item < listBox.Items.Count); item++) {
        if ((listBox.GetItemCheckState(item) == System.Windows.Forms.CheckState.Checked)) {
          // Prepending puts item 0 in the lowest bit, so with three items and items 0 and 2
          // checked the string is "101", which converts back to 5.
          bits = ("1" + bits);
        } else {
          bits = ("0" + bits);
        }
      }
      // If nothing changed, the original value object is returned as it came in.
      if (this.valueChanged) {
        value = System.Convert.ToInt32(bits, 2);
      }
      this.valueChanged = default(bool);
    }
    return value;
  }

  private void OnSelectedValueChanged(object sender, System.EventArgs e) {
    this.valueChanged = true;
  }
}
