using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using ZalvaRel.Configuration;

/// <summary>
/// Builds label, combo box and text box rows in a table layout for panel point settings.
/// </summary>
internal partial class TableLayoutBuilder
{
   protected TableLayoutPanel table;
   internal IDbCommand command;
   internal int panelId;
   internal int blockIndex;
   internal int rangeMode;

   /// <summary>
   /// Initializes an instance of the <see cref="TableLayoutBuilder"/> class.
   /// </summary>
   public TableLayoutBuilder()
   {
   }

   /// <summary>
   /// Initialize the dialog of the table layout.
   /// </summary>
   /// <param name="table">TableLayoutPanel.</param>
   /// <param name="columns">Number of the columns.</param>
   /// <param name="rows">Number of row.</param>
   private void SetupTable(TableLayoutPanel table, int columns, int rows)
   {
      this.table = table;
      table.Controls.Clear();
      table.ColumnCount = columns;
      table.RowCount = rows;
      table.Dock = DockStyle.Fill;
      for (int i = 0; i < table.RowCount; i++)
         if (i < table.RowStyles.Count)
            table.RowStyles[i].SizeType = SizeType.AutoSize;
         else
            table.RowStyles.Add(new RowStyle(SizeType.AutoSize));
   }

   /// <summary>
   /// Adds text label on cell of input table layout panel.
   /// </summary>
   /// <param name="table">The table layout.</param>
   /// <param name="labelText">Text on label.</param>
   /// <param name="column">The text column on table layout panel.</param>
   /// <param name="row">The text row on table layout panel.</param>
   protected void AddLabel(TableLayoutPanel table, string labelText, int column, int row)
   {
      Label label = new()
      {
         Text = labelText,
         Dock = DockStyle.Top,
         TextAlign = ContentAlignment.MiddleLeft
      };

      table.Controls.Add(label, column, row);
   }

   /// <summary>
   /// Add combo box on cell of input table layout panel.
   /// </summary>
   /// <param name="table">the table layout.</param>
   /// <param name="column">The combo column on table layout panel.</param>
   /// <param name="row">The combo row on table layout panel.</param>
   /// <param name="name">The name of that combo.</param>
   /// <returns>The added combo box.</returns>
   protected ComboBox AddComboBox(TableLayoutPanel table, int column, int row, string name)
   {
      ComboBox combo = new()
      {
         DropDownStyle = ComboBoxStyle.DropDownList,
         Dock = DockStyle.Fill,
         Name = name
      };

      table.Controls.Add(combo, column, row);
      return combo;
   }

   /// <summary>
   /// Adds a label and a combo box filled with the values of an enum.
   /// </summary>
   /// <param name="table">The table layout.</param>
   /// <param name="propName">The property name.</param>
   /// <param name="row">The combo box row.</param>
   /// <param name="propEnumType">The property enum type.</param>
   /// <param name="checkFalg">The check tag.</param>
   protected void AddEnumComboBox(TableLayoutPanel table, string propName, int row, System.Type propEnumType, TextBox checkFalg)
   {
      // int.Parse throws if the hidden text box does not hold an integer.
      int propVal = int.Parse(checkFalg.Text);

      // Add Label
      this.AddLabel(table, propName, 0, row);

      // Add ComboBox
      var combo = this.AddComboBox(table, 1, row, propName);
      combo.Name = propName;

      // this is where we sneak the reference to the database value.
      combo.DataSource = System.Enum.GetValues(propEnumType);
      combo.Tag = checkFalg;
      // Out-of-range stored values are clamped to the last item. A negative value makes setting
      // SelectedIndex throw.
      if (propVal >= combo.Items.Count)
         combo.SelectedIndex = combo.Items.Count - 1;
      else
         combo.SelectedIndex = propVal;

      combo.SelectedIndexChanged += this.OnComboSelectionChanged;
   }

   /// <summary>
   /// Adds a label and a combo box filled with the device points.
   /// </summary>
   /// <param name="table">The table layout panel.</param>
   /// <param name="propName">The property name.</param>
   /// <param name="row">The combo box's row.</param>
   /// <param name="scaleKind">The value scale kind.</param>
   /// <param name="checkFalg">The check tag.</param>
   protected void AddBitComboBox(TableLayoutPanel table, string propName, int row, ValueScaleKind scaleKind, TextBox checkFalg)
   {
      var propVal = int.Parse(checkFalg.Text);

      // these if conditions are to convert the database value to GUI value
      if (propName.Contains("Interim Response") && propVal != 0)
      {
         // Stored point numbers are per-block, while the combo shows absolute addresses. Example:
         // with rangeMode 0 and blockIndex 3, a stored 5 becomes 5 + (3-1-0)*16 = 37.
         if (((propVal > ((this.blockIndex + 1) * 16)) && this.rangeMode == 2 && this.blockIndex == 14) ||
             ((this.blockIndex == 29) && (propVal > ((this.blockIndex + 1) * 8)) && this.rangeMode == 2))
            propVal = propVal + ((this.blockIndex - (this.blockIndex / 16)) * 16) + ((this.blockIndex / 16) * 256); // for the olders panels with 56 devices or 28 that were sending point numbers without contigous numbering. otherwise the resulting number will be out of range
         else if ((this.rangeMode == 2 && this.blockIndex == 14) ||
               (this.blockIndex == 29 && this.rangeMode == 2))
            propVal = propVal + ((this.blockIndex - 1 - (this.blockIndex / 16)) * 16) + ((this.blockIndex / 16) * 256);
         else if (this.rangeMode == 2)
         {
            // Example: rangeMode 2, blockIndex 3, stored 10 is at most (3-1)*16 = 32, so it
            // becomes 10 + 32 = 42.
            if (propVal <= ((this.blockIndex * 16) - 224) && this.blockIndex > 15) // reminder, consider 0 as 1
               propVal = propVal + 224 + (this.blockIndex * 16);
            else if (propVal > ((this.blockIndex * 16) - 224) && this.blockIndex > 15)
               propVal = propVal + 224 + ((this.blockIndex + 1) * 16);
            else if (propVal <= ((this.blockIndex - 1) * 16))
               propVal = propVal + ((this.blockIndex - 1) * 16);
            else if (propVal > ((this.blockIndex + 1) * 16) && this.blockIndex > 1)
               propVal = propVal + (this.blockIndex * 16);
            else if (propVal > 32 && this.blockIndex == 1)
               propVal = propVal + 16; // first value with 1 device (1+16)
            else
               propVal = propVal + ((this.blockIndex - 1) * 16);
         }
         else
            propVal = propVal + ((this.blockIndex - 1 - (this.blockIndex / 16)) * 16) + ((this.blockIndex / 16) * 256);
      }

      // Add Label
      this.AddLabel(table, propName, 0, row); // 0 is the first column

      // Add ComboBox
      var combo = this.AddComboBox(table, 1, row, propName); // 1 for the combobox with the column
      combo.Name = propName;

      // this is where we sneak the reference to the database value.
      var optData = new FunctionLocationReader(this.command, this.panelId);
      List<DeviceEntry> devicepPointsObjsList = optData.ReadFunctions();
      // Entries at network 0 with point 0, and entries with point 255, are dropped from the list.
      bool IsSelected(DeviceEntry obj) => (obj.network == 0 && obj.pointNumber == 0) || obj.pointNumber == 255;
      devicepPointsObjsList.RemoveAll(IsSelected);
      combo.DataSource = devicepPointsObjsList;
      combo.Tag = checkFalg;
      combo.ValueMember = "addressWithZero";
      combo.DisplayMember = "NameAndAddress";
      // A value that matches no entry leaves the combo empty instead of throwing.
      if (devicepPointsObjsList.FindLast(x => x.addressWithZero == propVal) == null)
         combo.SelectedIndex = -1;
      else
         combo.SelectedValue = propVal;

      combo.SelectedIndexChanged += this.OnComboSelectionChanged;
   }

   /// <summary>
   /// Adds textbox on cell of input table layout panel.
   /// </summary>
   /// <param name="table">The table layout.</param>
   /// <param name="propName">The property name.</param>
   /// <param name="gridRows">The data grid view's row.</param>
   /// <param name="checkFalg">The check tag.</param>
   protected void AddTextBox(TableLayoutPanel table, string propName, int gridRows, TextBox checkFalg)
   {
      this.AddLabel(table, propName, 0, gridRows);

      TextBox box = new()
      {
         Dock = DockStyle.Fill,
         Tag = checkFalg,
         Text = checkFalg.Text
      };

      box.TextChanged += this.OnTextBoxChanged;
      table.Controls.Add(box, 1, gridRows);
   }

   /// <summary>
   /// Reacts to the combo box selection change.
   /// </summary>
   /// <param name="sender">Combo box.</param>
   /// <param name="e">Event arguments.</param>
   protected virtual void OnComboSelectionChanged(object sender, System.EventArgs e)
   {
      ComboBox combo = (ComboBox)sender;
      TextBox check = (TextBox)combo.Tag;

      // For pointNumber fields like Interim Resposne - do the conversions
      if (combo.Name.Contains("Interim Response"))
      {
         // Check if the address value is 0
         if ((int)combo.SelectedValue == 0)
         {
            check.Text = "0";
            return;
         }
         else if ((int)combo.SelectedValue - (((this.blockIndex / 16) * 256) + ((this.blockIndex - 1 - (this.blockIndex / 16)) * 16)) > 255)
         {
            check.Text = ((int)combo.SelectedValue - ((this.blockIndex / 16 * 256) + ((this.blockIndex - (this.blockIndex / 16)) * 16))).ToString();
            return;
         }
         else if ((this.rangeMode == 2) && (this.blockIndex == 1) && ((int)combo.SelectedValue > 32))
         {
            check.Text = ((int)combo.SelectedValue - (this.blockIndex * 16)).ToString();
            return;
         }
         else if ((this.rangeMode == 2) && ((int)combo.SelectedValue > (this.blockIndex * 32)) && this.blockIndex > 15) // reminder, consider 0 as 1
         {
            check.Text = ((int)combo.SelectedValue - 256 - ((this.blockIndex - 1) * 16)).ToString();
            return;
         }
         else if ((this.rangeMode == 2) && ((int)combo.SelectedValue > (this.blockIndex * 32)))
         {
            check.Text = ((int)combo.SelectedValue - (this.blockIndex * 16)).ToString();
            return;
         }
         else
         {
            check.Text = ((int)combo.SelectedValue - ((this.blockIndex / 16 * 256) + ((this.blockIndex - 1 - (this.blockIndex / 16)) * 16))).ToString();
            return;
         }
      }

      // Every other combo stores its selected value unchanged. The cast throws if no value is
      // selected.
      check.Text = ((int)combo.SelectedValue).ToString();
   }

   /// <summary>
   /// Reacts to the text change.
   /// </summary>
   /// <param name="sender">Text box.</param>
   /// <param name="e">Event arguments.</param>
   private void OnTextBoxChanged(object sender, System.EventArgs e)
   {
      var sendbox = (TextBox)sender;
      var check = (TextBox)sendbox.Tag;

      // Text that does not parse is ignored, so the hidden value keeps its last valid number.
      try
      {
         var value = int.Parse(sendbox.Text);
         check.Text = value.ToString();
      }
      catch
      {
      }
   }

   /// <summary>
   /// Sets the database command and prepares the table layout.
   /// </summary>
   /// <param name="panelId">The panel index.</param>
   /// <param name="command">The command.</param>
   /// <param name="table">The table layout.</param>
   /// <param name="columns">Number of the columns.</param>
   /// <param name="rows">Number of rows.</param>
   internal void Initialize(int panelId, IDbCommand command, TableLayoutPanel table, int columns, int rows)
   {
      this.command = command;
      this.panelId = panelId;
      // The block index and range mode must be loaded before any bit combo is added, because its
      // conversions read both.
      this.blockIndex = this.QueryBlockIndex(this.panelId);
      this.rangeMode = this.QueryRangeMode(this.panelId);
      this.SetupTable(table, columns, rows);
   }

   /// <summary>
   /// Gets the block index.
   /// </summary>
   /// <param name="panIndex">The Panel index.</param>
   /// <returns>The  value.</returns>
   private int QueryBlockIndex(int panIndex)
   {
      int result = 0;
      // The panel index is put directly into the SQL text. A missing row yields 0.
      string query = string.Format("SELECT [keyValue] FROM [PanelPoints] where [keyName]='panelId' and keyTableIndex = " + panIndex.ToString());
      List<object[]> objArrys = DBMgr.GetArray(this.command, query);
      if (objArrys.Count > 0)
         result = (int)objArrys[0][0];

      return result;
   }

   /// <summary>
   /// Gets PanelType.
   /// </summary>
   /// <param name="index">index.</param>
   /// <returns>The  value.</returns>
   private int QueryRangeMode(int index)
   {
      int result = 0;
      // The panel type is used as the range mode, where 2 selects the alternate numbering; a
      // missing row gives 0.
      string query = string.Format("SELECT [PanelType] FROM [Settings_Panel] where keyTableIndex = " + index.ToString());
      List<object[]> objArrys = DBMgr.GetArray(this.command, query);
      if (objArrys.Count > 0)
         result = (int)objArrys[0][0];

      return result;
   }
}
