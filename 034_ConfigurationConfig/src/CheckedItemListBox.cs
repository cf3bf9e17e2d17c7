using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

/// <summary>
/// A checked list box in which the items at the stored indices are locked: their check state cannot
/// change and they are drawn with a disabled check box but normal text colour.
/// </summary>
internal sealed class CheckedItemListBox : CheckedListBox
{
    private List<int> _highlightedIndices;

    internal CheckedItemListBox()
        : base()
    {
        SetHighlightedIndices(new List<int>());
        // Double buffering reduces flicker from the custom item drawing.
        this.DoubleBuffered = true;
    }

    public List<int> GetHighlightedIndices()
    {
        return _highlightedIndices;
    }

    public void SetHighlightedIndices(List<int> indices)
    {
        // The list is stored as given, not copied, so changes the caller later makes to it take
        // effect at once.
        _highlightedIndices = indices;
    }

    //Have to do own drawing of the listbox items since in some cases need to have item disabled but not color (windows is not able to
    //draw disabled items with their original color)
    protected override void OnDrawItem(DrawItemEventArgs e)
    {
        if (GetHighlightedIndices().Contains(e.Index) == false)
        {
            base.OnDrawItem(e);
            return;
        }

        //because CheckBoxRenderer ignores the size of the DrawItemEventArgs
        Size boxSize = CheckBoxRenderer.GetGlyphSize(e.Graphics, CheckBoxState.MixedNormal);
        // Centres the glyph vertically. For example, a 17-pixel row with a 13-pixel glyph gives an
        // offset of 2.
        int offset = (e.Bounds.Height - boxSize.Height) / 2;
        // The text area starts after the glyph and twice the offset of padding.
        Rectangle checkBoxRectangle = new Rectangle(e.Bounds.Left + (2 * offset) + boxSize.Width,    //Move by x
                                                    e.Bounds.Top + offset,                           //Move by y
                                                    e.Bounds.Right - (2 * offset) - boxSize.Width,   //Size of x
                                                    e.Bounds.Height - (2 * offset));                 //Size of Y

        CheckBoxState checkBoxState = GetItemChecked(e.Index) ? CheckBoxState.CheckedDisabled : CheckBoxState.UncheckedDisabled;

        //Draw the default background
        e.DrawBackground();

        CheckBoxRenderer.DrawCheckBox(
            e.Graphics,
            new Point(offset, e.Bounds.Top + offset),
            checkBoxRectangle,
            Items[e.Index].ToString(),
            this.Font,
            TextFormatFlags.Default,
            false,
            checkBoxState);
    }

    protected override void OnItemCheck(ItemCheckEventArgs e)
    {
        if (GetHighlightedIndices().Contains(e.Index))
        {
            // Restoring the current value cancels any check change on a locked item, including
            // changes made through SetItemChecked.
            e.NewValue = e.CurrentValue;
            return;
        }

        base.OnItemCheck(e);
    }
}
