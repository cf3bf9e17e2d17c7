namespace ZENBEZA.Log
{
    using System.Drawing;
    using System.Windows.Forms;

    public partial class LogControl
    {
        private sealed partial class SubItemDrawInvoker
        {
            /// <summary>
            /// Draws the description cell: the category image of the key in the subitem's Tag, then
            /// the text after it, as the category combo draws its items.
            /// </summary>
            public void Draw()
            {
                Rectangle bounds = DrawArgs.Bounds;
                string categoryKey = DrawArgs.SubItem.Tag as string;
                int ofs = -4;
                if (categoryKey != null)
                {
                    Image img = Owner.eventClassificationMap.GetEventCategoryImage(categoryKey);
                    ofs = bounds.Height - 2;
                    DrawArgs.Graphics.DrawImage(img, new Rectangle(bounds.Left + 2, bounds.Top + 1, ofs, ofs), new Rectangle(0, 0, img.Width, img.Height), GraphicsUnit.Pixel);
                }
                TextRenderer.DrawText(DrawArgs.Graphics, DrawArgs.SubItem.Text, DrawArgs.SubItem.Font,
                    new Rectangle(bounds.Left + ofs + 4, bounds.Top, bounds.Width - ofs - 4, bounds.Height),
                    DrawArgs.SubItem.ForeColor,
                    TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
            }
        }

        private sealed partial class CategoryItem
        {
            internal string GetCategoryId()
            {
                return this.categoryId;
            }
        }
    }
}
