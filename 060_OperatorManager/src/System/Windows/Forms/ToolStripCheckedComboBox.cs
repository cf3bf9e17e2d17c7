namespace System.Windows.Forms
{
    /// <summary>
    /// Tool strip item hosting a <see cref="CheckedComboBoxList"/>: a combo box whose drop-down lists
    /// items with check boxes.
    /// </summary>
    public class ToolStripCheckedComboBox : ToolStripControlHost
    {
        public ToolStripCheckedComboBox()
            : base(new CheckedComboBoxList())
        {
        }

        public CheckedComboBoxList CheckedComboBoxList => (CheckedComboBoxList)Control;

        public CheckedListBox.ObjectCollection Items => CheckedComboBoxList.Items;

        public CheckedListBox.CheckedItemCollection CheckedItems => CheckedComboBoxList.CheckedItems;

        public int DropDownHeight
        {
            get => CheckedComboBoxList.DropDownHeight;
            set => CheckedComboBoxList.DropDownHeight = value;
        }

        public ComboBoxStyle DropDownStyle
        {
            get => CheckedComboBoxList.DropDownStyle;
            set => CheckedComboBoxList.DropDownStyle = value;
        }

        public FlatStyle FlatStyle
        {
            get => CheckedComboBoxList.FlatStyle;
            set => CheckedComboBoxList.FlatStyle = value;
        }

        public void SetItemChecked(int index, bool value)
        {
            CheckedComboBoxList.SetItemChecked(index, value);
        }
    }
}
