using System.Drawing;
using System.Windows.Forms;

namespace IXRIREL.Log
{
    public partial class LogControl
    {
        /// <summary>
        /// Draws the label icon of the cell (its Tag) at the left, then the cell text beside it.
        /// </summary>
        private void ShowIcon(DrawListViewSubItemEventArgs e)
        {
            var bounds = e.Bounds;
            var size = bounds.Height - 2;
            var label = e.SubItem.Tag as string;
            if (!string.IsNullOrEmpty(label))
            {
                var image = LabelHelper.LoadImage(label);
                e.Graphics.DrawImage(image, new Rectangle(bounds.Left + 2, bounds.Top + 1, size, size), new Rectangle(0, 0, image.Width, image.Height), GraphicsUnit.Pixel);
            }
            TextRenderer.DrawText(e.Graphics, e.SubItem.Text, e.SubItem.Font, new Rectangle(bounds.Left + size + 4, bounds.Top, bounds.Width - size - 4, bounds.Height), e.SubItem.ForeColor, TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }
    }
}
