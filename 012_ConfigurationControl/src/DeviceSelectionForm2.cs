/*
 * A dialog that lists the numbered items of one chosen device as check boxes, lets the user tick
 * free items and hands the ticked ones to a callback. Data comes in through three delegates: one
 * describes each item, one yields the pair from which the free-slot count is computed, and one
 * receives the chosen locations. Picking a device rebuilds the list, and every check change
 * recounts the free items and resets the select-all box and the Apply and OK buttons. Items that
 * already have an owner are owner-drawn as greyed, checked rows that cannot be unchecked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using ZalvaRel.Configuration;

internal sealed partial class DeviceSelectionForm2 : Form
{
	private readonly IDictionary<string, DeviceLocation> deviceLocations;
	/// <summary>
	/// Called with location, device number and 1-based item number; Key is the owner number (0 or
	/// less means free) and Value is the item name.
	/// </summary>
	private readonly Func<ELocation, int, int, KeyValuePair<int, string>> itemProvider;
	/// <summary>
	/// freeSlots is computed as Value minus Key of the pair this returns.
	/// </summary>
	private readonly Func<KeyValuePair<int, int>> countProvider;
	private readonly Action<DeviceLocation[]> applyCallback;
	/// <summary>
	/// Upper bound on how many free items may be checked before Apply and OK are disabled;
	/// refreshed at construction and after each commit.
	/// </summary>
	private int freeSlots;

	private IContainer components;
	private Label deviceLabel;
	private ComboBox deviceSelector;
	private CheckBox selectAllBox;
	private Button applyButton;
	private Button okButton;
	private Button cancelButton;
	private ListView itemList;
	private ColumnHeader firstColumn;
	private ColumnHeader secondColumn;
	private ColumnHeader thirdColumn;

	internal DeviceSelectionForm2(IDictionary<string, DeviceLocation> deviceLocations,
		Func<ELocation, int, int, KeyValuePair<int, string>> itemProvider,
		Func<KeyValuePair<int, int>> countProvider,
		Action<DeviceLocation[]> applyCallback)
	{
		InitializeComponent();

		itemList.MouseMove += new MouseEventHandler(OnMouseMove);
		itemList.DrawColumnHeader += new DrawListViewColumnHeaderEventHandler(OnDrawColumnHeader);
		itemList.DrawItem += new DrawListViewItemEventHandler(OnDrawItem);
		itemList.DrawSubItem += new DrawListViewSubItemEventHandler(OnDrawSubItem);
		itemList.Invalidated += new InvalidateEventHandler(OnInvalidated);
		itemList.ColumnWidthChanged += new ColumnWidthChangedEventHandler(OnColumnWidthChanged);
		// Owner drawing lets owned rows be painted with a disabled check box by the draw handlers
		// wired above.
		itemList.OwnerDraw = true;

		// Assigned before the selector is filled, because setting SelectedIndex below raises
		// OnSelectedDeviceChanged, which reads these fields.
		this.deviceLocations = deviceLocations;
		this.itemProvider = itemProvider;
		this.countProvider = countProvider;
		this.applyCallback = applyCallback;

		RefreshFreeSlots();

		deviceSelector.Items.AddRange(this.deviceLocations.Keys.ToArray());
		// Selecting the first key builds the list; an empty dictionary makes this assignment throw
		// ArgumentOutOfRangeException.
		deviceSelector.SelectedIndex = 0;
	}

	private void RefreshFreeSlots()
	{
		KeyValuePair<int, int> counts = countProvider();
		// Example: a pair of (10, 16) gives 6 free slots; a negative result disables Apply and OK
		// whenever anything is checked.
		freeSlots = counts.Value - counts.Key;
	}

	private void PopulateItems()
	{
		// BeginUpdate is paired with EndUpdate in the finally block, so the early return for no
		// selection still restores drawing.
		itemList.BeginUpdate();

		try
		{
			itemList.Items.Clear();

			if (deviceSelector.SelectedIndex < 0)
			{
				return;
			}

			// The combo text is one of the dictionary keys, so it indexes deviceLocations
			// directly.
			DeviceLocation device = deviceLocations[deviceSelector.Text];

			for (int itemNumber = 1; itemNumber <= device.ItemsCount; itemNumber++)
			{
				KeyValuePair<int, string> itemInfo = itemProvider(device.Location, device.DeviceNo, itemNumber);
				LocationItem locationItem = new LocationItem(device.Location, device.DeviceNo, itemNumber,
					itemInfo.Key, itemInfo.Value);

				ListViewItem listItem = new ListViewItem();
				listItem.Tag = locationItem;
				listItem.Text = locationItem.NumberText;
				// Owned items start checked, and OnItemCheck keeps them that way.
				listItem.Checked = !locationItem.IsAvailable;
				listItem.SubItems.Add(locationItem.ItemName);
				listItem.SubItems.Add(locationItem.ItemText);

				itemList.Items.Add(listItem);
			}
		}
		finally
		{
			itemList.EndUpdate();
		}
	}

	/// <summary>
	/// Sends every item yielded by EnumerateItems to the callback in one array, each as a
	/// DeviceLocation built from its location, device and item numbers, with 0 for the other two
	/// arguments.
	/// </summary>
	private void CommitSelection()
	{
		List<DeviceLocation> selected = new List<DeviceLocation>();

		foreach (LocationItem item in EnumerateItems())
		{
			DeviceLocation location = new DeviceLocation(item.Location, item.DeviceNumber, 0, item.ItemNumber, 0);
			selected.Add(location);
		}

		applyCallback(selected.ToArray());
	}

	/// <summary>
	/// Counts only free items: Key is the number checked and Value the number unchecked. Owned rows
	/// are skipped because they are locked as checked.
	/// </summary>
	private KeyValuePair<int, int> CountSelectedItems()
	{
		int checkedCount = 0;
		int uncheckedCount = 0;

		foreach (ListViewItem listItem in itemList.Items)
		{
			if (listItem == null)
			{
				continue;
			}

			LocationItem item = listItem.Tag as LocationItem;

			if (item != null && item.IsAvailable)
			{
				if (listItem.Checked)
				{
					checkedCount++;
				}
				else
				{
					uncheckedCount++;
				}
			}
		}

		return new KeyValuePair<int, int>(checkedCount, uncheckedCount);
	}

	/// <summary>
	/// Touches only free items; each change raises ItemChecked, which recounts and resets the
	/// buttons.
	/// </summary>
	private void SetAllChecked(bool isChecked)
	{
		foreach (ListViewItem listItem in itemList.Items)
		{
			if (listItem == null)
			{
				continue;
			}

			LocationItem item = listItem.Tag as LocationItem;

			if (item != null && item.IsAvailable)
			{
				listItem.Checked = isChecked;
			}
		}
	}

	/// <summary>
	/// Maps counts to control states. Example with freeSlots 2: 3 checked and 1 unchecked gives
	/// Indeterminate with both buttons disabled, while 2 checked and 0 unchecked gives Checked with
	/// both enabled. Setting CheckState raises OnSelectAllStateChanged, but each state set here
	/// already matches the list, so SetAllChecked changes nothing.
	/// </summary>
	private void UpdateButtonStates(int checkedCount, int uncheckedCount)
	{
		bool canApply = freeSlots >= checkedCount;

		// No free items at all: the box shows checked but is disabled, and nothing can be applied.
		if (checkedCount == 0 && uncheckedCount == 0)
		{
			selectAllBox.CheckState = CheckState.Checked;
			selectAllBox.Enabled = false;
			applyButton.Enabled = false;
			okButton.Enabled = false;
			return;
		}

		selectAllBox.Enabled = true;

		if (checkedCount == 0)
		{
			selectAllBox.CheckState = CheckState.Unchecked;
			applyButton.Enabled = false;
			okButton.Enabled = false;
			return;
		}

		if (uncheckedCount == 0)
		{
			selectAllBox.CheckState = CheckState.Checked;
			applyButton.Enabled = canApply;
			okButton.Enabled = canApply;
			return;
		}

		selectAllBox.CheckState = CheckState.Indeterminate;
		applyButton.Enabled = canApply;
		okButton.Enabled = canApply;
	}

	private void OnSelectedDeviceChanged(object sender, EventArgs e)
	{
		PopulateItems();

		KeyValuePair<int, int> counts = CountSelectedItems();
		UpdateButtonStates(counts.Key, counts.Value);
	}

	private void OnDrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
	{
		e.DrawDefault = true;
	}

	/// <summary>
	/// Owned rows get only a background fill and focus rectangle here; their text and check box are
	/// painted in OnDrawSubItem.
	/// </summary>
	private void OnDrawItem(object sender, DrawListViewItemEventArgs e)
	{
		if ((e.Item.Tag as LocationItem).IsAvailable)
		{
			e.DrawDefault = true;
			return;
		}

		e.DrawDefault = false;

		// Highlight when selected in a focused list, Control when selected but unfocused with
		// HideSelection off, Window otherwise.
		Color backColor = e.Item.Selected && e.Item.ListView.Focused
			? SystemColors.Highlight
			: e.Item.Selected && !e.Item.ListView.HideSelection
				? SystemColors.Control
				: SystemColors.Window;

		e.Graphics.FillRectangle(new SolidBrush(backColor), e.Bounds);
		e.DrawFocusRectangle();
	}

	private void OnDrawSubItem(object sender, DrawListViewSubItemEventArgs e)
	{
		ListViewItem.ListViewSubItem subItem = e.Item.SubItems[e.ColumnIndex];
		bool isDisabled = !(e.Item.Tag as LocationItem).IsAvailable;

		if (!isDisabled)
		{
			e.DrawDefault = true;
			return;
		}

		e.DrawDefault = false;

		Color backColor = e.Item.Selected && e.Item.ListView.Focused
			? SystemColors.Highlight
			: e.Item.Selected && !e.Item.ListView.HideSelection
				? SystemColors.Control
				: SystemColors.Window;
		Color foreColor = e.Item.Selected && e.Item.ListView.Focused
			? SystemColors.HighlightText
			: SystemColors.WindowText;

		int offset = 0;

		// Column 0 reserves a square as wide as the row is tall, draws the check box right-aligned
		// in it and shifts the text past it. Example: a row height of 17 and a 13x13 glyph give
		// top 2 and the glyph at Left + 4.
		if (e.ColumnIndex == 0)
		{
			offset = e.Bounds.Height;

			// Only rows that are not available reach this point, so the state is always
			// CheckedDisabled.
			CheckBoxState state = isDisabled
				? CheckBoxState.CheckedDisabled
				: e.Item.Checked ? CheckBoxState.CheckedNormal : CheckBoxState.UncheckedNormal;

			Size glyphSize = CheckBoxRenderer.GetGlyphSize(e.Graphics, state);
			int top = (e.Bounds.Height - glyphSize.Height) / 2;
			Point glyphLocation = new Point(e.Bounds.Left + offset - glyphSize.Width, e.Bounds.Top + top);

			CheckBoxRenderer.DrawCheckBox(e.Graphics, glyphLocation, state);
		}

		if (!string.IsNullOrEmpty(subItem.Text))
		{
			TextFormatFlags flags = TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter
				| TextFormatFlags.LeftAndRightPadding;

			// Follows the column's alignment; left alignment needs no flag because it is the
			// default.
			switch (e.Header.TextAlign)
			{
				case HorizontalAlignment.Center:
					flags |= TextFormatFlags.HorizontalCenter;
					break;
				case HorizontalAlignment.Right:
					flags |= TextFormatFlags.Right;
					break;
			}

			Rectangle textBounds = new Rectangle(e.Bounds.Left + offset, e.Bounds.Top,
				e.Bounds.Width - offset, e.Bounds.Height);

			TextRenderer.DrawText(e.Graphics, subItem.Text, subItem.Font, textBounds, foreColor, backColor, flags);
		}
	}

	private void OnMouseMove(object sender, MouseEventArgs e)
	{
		ListViewItem listItem = itemList.GetItemAt(e.X, e.Y);

		if (listItem == null)
		{
			return;
		}

		LocationItem item = listItem.Tag as LocationItem;

		// The flag limits the repaint to the first move onto a row. It is set after Invalidate
		// because Invalidate raises Invalidated, whose handler clears the flags.
		if (!item.IsHovered)
		{
			itemList.Invalidate(listItem.Bounds);
			item.IsHovered = true;
		}
	}

	/// <summary>
	/// Clears hover flags after a repaint request, so the next mouse move over a row invalidates it
	/// again.
	/// </summary>
	private void OnInvalidated(object sender, InvalidateEventArgs e)
	{
		foreach (ListViewItem listItem in itemList.Items)
		{
			if (listItem == null)
			{
				return;
			}

			(listItem.Tag as LocationItem).IsHovered = false;
		}
	}

	/// <summary>
	/// Repaints the whole list because owner-drawn text and glyph bounds depend on column widths.
	/// </summary>
	private void OnColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
	{
		itemList.Invalidate();
	}

	/// <summary>
	/// Runs before the check changes; forcing NewValue to Checked keeps owned items ticked whatever
	/// the user clicks.
	/// </summary>
	private void OnItemCheck(object sender, ItemCheckEventArgs e)
	{
		if (!(itemList.Items[e.Index].Tag as LocationItem).IsAvailable)
		{
			e.NewValue = CheckState.Checked;
		}
	}

	private void OnItemChecked(object sender, ItemCheckedEventArgs e)
	{
		KeyValuePair<int, int> counts = CountSelectedItems();
		UpdateButtonStates(counts.Key, counts.Value);
	}

	/// <summary>
	/// Indeterminate is ignored, so when UpdateButtonStates sets it no items change.
	/// </summary>
	private void OnSelectAllStateChanged(object sender, EventArgs e)
	{
		CheckState state = selectAllBox.CheckState;

		if (state == CheckState.Unchecked)
		{
			SetAllChecked(false);
		}
		else if (state == CheckState.Checked)
		{
			SetAllChecked(true);
		}
	}

	/// <summary>
	/// Shared by Apply and OK, and OK also closes the dialog through its DialogResult. The free
	/// slots are refreshed and the list is rebuilt from the providers, so it shows whatever they
	/// now report.
	/// </summary>
	private void OnButtonClick(object sender, EventArgs e)
	{
		CommitSelection();
		RefreshFreeSlots();
		PopulateItems();
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}

		base.Dispose(disposing);
	}

	/// <summary>
	/// Designer layout: texts and positions come from the form's resources under keys from
	/// StringLookup. The selector, the select-all box, the Apply and OK buttons and the list are
	/// wired to the handlers above, while Cancel only sets DialogResult.Cancel.
	/// </summary>
	private void InitializeComponent()
	{
		ComponentResourceManager resources = new ComponentResourceManager(typeof(DeviceSelectionForm2));
		this.deviceLabel = new Label();
		this.deviceSelector = new ComboBox();
		this.selectAllBox = new CheckBox();
		this.applyButton = new Button();
		this.okButton = new Button();
		this.cancelButton = new Button();
		this.itemList = new ListView();
		this.firstColumn = new ColumnHeader();
		this.secondColumn = new ColumnHeader();
		this.thirdColumn = new ColumnHeader();
		this.SuspendLayout();
		// 
		// deviceLabel
		// 
		resources.ApplyResources(this.deviceLabel, StringLookup.Lookup(653568269));
		this.deviceLabel.Name = StringLookup.Lookup(653568269);
		// 
		// deviceSelector
		// 
		resources.ApplyResources(this.deviceSelector, StringLookup.Lookup(653568281));
		this.deviceSelector.FormattingEnabled = true;
		this.deviceSelector.Name = StringLookup.Lookup(653568281);
		this.deviceSelector.SelectedIndexChanged += new EventHandler(this.OnSelectedDeviceChanged);
		// 
		// selectAllBox
		// 
		resources.ApplyResources(this.selectAllBox, StringLookup.Lookup(653568352));
		this.selectAllBox.Name = StringLookup.Lookup(653568352);
		this.selectAllBox.UseVisualStyleBackColor = true;
		this.selectAllBox.CheckStateChanged += new EventHandler(this.OnSelectAllStateChanged);
		// 
		// applyButton
		// 
		resources.ApplyResources(this.applyButton, StringLookup.Lookup(653568370));
		this.applyButton.Name = StringLookup.Lookup(653568370);
		this.applyButton.UseVisualStyleBackColor = true;
		this.applyButton.Click += new EventHandler(this.OnButtonClick);
		// 
		// okButton
		// 
		resources.ApplyResources(this.okButton, StringLookup.Lookup(653568348));
		this.okButton.DialogResult = DialogResult.OK;
		this.okButton.Name = StringLookup.Lookup(653568348);
		this.okButton.UseVisualStyleBackColor = true;
		this.okButton.Click += new EventHandler(this.OnButtonClick);
		// 
		// cancelButton
		// 
		resources.ApplyResources(this.cancelButton, StringLookup.Lookup(653568339));
		this.cancelButton.DialogResult = DialogResult.Cancel;
		this.cancelButton.Name = StringLookup.Lookup(653568339);
		this.cancelButton.UseVisualStyleBackColor = true;
		// 
		// itemList
		// 
		resources.ApplyResources(this.itemList, StringLookup.Lookup(653568445));
		this.itemList.CheckBoxes = true;
		this.itemList.Columns.AddRange(new ColumnHeader[] { this.firstColumn, this.secondColumn, this.thirdColumn });
		this.itemList.FullRowSelect = true;
		this.itemList.HeaderStyle = ColumnHeaderStyle.Nonclickable;
		this.itemList.MultiSelect = false;
		this.itemList.Name = StringLookup.Lookup(653568445);
		this.itemList.UseCompatibleStateImageBehavior = false;
		this.itemList.View = View.Details;
		this.itemList.ItemCheck += new ItemCheckEventHandler(this.OnItemCheck);
		this.itemList.ItemChecked += new ItemCheckedEventHandler(this.OnItemChecked);
		// 
		// firstColumn
		// 
		resources.ApplyResources(this.firstColumn, StringLookup.Lookup(653568395));
		// 
		// secondColumn
		// 
		resources.ApplyResources(this.secondColumn, StringLookup.Lookup(653568403));
		// 
		// thirdColumn
		// 
		resources.ApplyResources(this.thirdColumn, StringLookup.Lookup(653568500));
		// 
		// DeviceSelectionForm2
		// 
		resources.ApplyResources(this, StringLookup.Lookup(653568535));
		this.AutoScaleMode = AutoScaleMode.Font;
		this.Controls.Add(this.cancelButton);
		this.Controls.Add(this.okButton);
		this.Controls.Add(this.applyButton);
		this.Controls.Add(this.itemList);
		this.Controls.Add(this.selectAllBox);
		this.Controls.Add(this.deviceSelector);
		this.Controls.Add(this.deviceLabel);
		this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
		this.Name = StringLookup.Lookup(653568451);
		this.ResumeLayout(false);
		this.PerformLayout();
	}

	private sealed partial class LocationItem
	{
		private bool isDisabled;
		private ELocation location;
		private int deviceNumber;
		private int itemNumber;
		private string itemText;
		private string itemName;
		/// <summary>
		/// Set on the first mouse move over the row and cleared when the list raises Invalidated.
		/// </summary>
		private bool isHovered;

		/// <summary>
		/// An owner number of 0 or less marks the item free with empty text. A positive one, such
		/// as 5, marks it owned and formats 5 into the item text. A null name becomes empty.
		/// </summary>
		internal LocationItem(ELocation location, int deviceNumber, int itemNumber, int ownerNumber, string name)
		{
			Location = location;
			DeviceNumber = deviceNumber;
			ItemNumber = itemNumber;
			IsAvailable = ownerNumber <= 0;
			ItemText = ownerNumber > 0 ? string.Format(StringLookup.Lookup(653568315), ownerNumber) : string.Empty;
			ItemName = name ?? string.Empty;
		}
	}
}
