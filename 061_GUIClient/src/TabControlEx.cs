/*
 * Extends the tab control so that this class paints each tab itself: a gradient background, a
 * caption trimmed with an ellipsis, and a close button at the right edge. Mouse moves and mouse
 * leaves update two fields: the index of the tab under the pointer, and whether the pointer is
 * over that tab's close area. They then invalidate only the tab or close area whose look changed.
 * OnDrawItem reads the same fields to highlight the hot tab and its close button. A middle click
 * on a tab, or a left click inside the hot close area, raises OnTabPageRemove with the tab's Tag
 * and then removes the tab.
 */
namespace GUIClient
{
    using System;
    using System.Windows.Forms;
    using System.Drawing.Drawing2D;
    using System.Drawing;

    /// <summary>
    /// Modification of the original TabControl to support remove buttons on its tabs.
    /// </summary>
    public class TabControlEx : TabControl
    {
        #region Members

        /// <summary>
        /// Index of the tab under the mouse pointer, or -1 when the pointer is over no tab.
        /// </summary>
        private int hotPage = -1;
        /// <summary>
        /// True while the pointer lies inside the close area of the tab at hotPage.
        /// </summary>
        private bool hotClose = false;

        /// <summary>
        /// Receives the integer stored in the removed page's Tag. It is raised before
        /// TabPages.RemoveAt, so the page is still present while handlers run.
        /// </summary>
        internal event Action<int> OnTabPageRemove;
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new TabControl instance.
        /// </summary>
        public TabControlEx()
        {
            // Owner drawing makes the control call OnDrawItem for every tab. Fixed sizing gives
            // every tab the same width, so the close area derived from each tab rectangle sits in
            // the same place on each tab.
            DrawMode = TabDrawMode.OwnerDrawFixed;
            SizeMode = TabSizeMode.Fixed;
        }

        #endregion

        #region Overridden Methods

        protected override void OnMouseLeave(EventArgs e)
        {
            ClearHotPage();
            base.OnMouseLeave(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            TrackHotPage(e.Location);
            base.OnMouseMove(e);
        }

        /// <summary>
        /// Draws the tab control.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            var itemRect = GetTabRect(e.Index);
            var selected = ((e.State & DrawItemState.Selected) == DrawItemState.Selected);
            var hot = (e.Index == hotPage);

            // A selected tab stays flat Window colour, the hot tab fades toward Highlight, and the
            // other tabs fade toward ControlDark.
            var gradientColor = selected ? SystemColors.Window : (hot ? SystemColors.Highlight : SystemColors.ControlDark);
            using (var brush = new LinearGradientBrush(itemRect, SystemColors.Window, gradientColor, LinearGradientMode.Vertical))
                e.Graphics.FillRectangle(brush, itemRect);

            var closeButtonArea = GetCloseButtonArea(itemRect);
            // The caption spans from the tab's left edge to the start of the close area. It is
            // then shrunk by 2 pixels on every side and shifted 2 pixels right.
            var captionBox = new Rectangle(itemRect.X, itemRect.Y, closeButtonArea.X - itemRect.X, itemRect.Height);
            captionBox.Inflate(-2, -2);
            captionBox.Offset(2, 0);

            StringFormat format = new StringFormat(StringFormatFlags.NoFontFallback | StringFormatFlags.NoWrap);
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;

            // The close button gets a filled, outlined highlight only while the pointer is over
            // it. The rectangle is 1 pixel smaller so that DrawRectangle's outline stays inside
            // the close area.
            if (hot && hotClose)
            {
                var closeRect = new Rectangle(closeButtonArea.X, closeButtonArea.Y, closeButtonArea.Width - 1, closeButtonArea.Height - 1);
                e.Graphics.FillRectangle(SystemBrushes.Highlight, closeRect);
                e.Graphics.DrawRectangle(SystemPens.HotTrack, closeRect);
            }
            // Draws the character "r" from the Marlett font at the tab font's size, centred in the
            // close area.
            using (var font = new Font("marlett", e.Font.Size))
                e.Graphics.DrawString("r", font, hot && hotClose ? SystemBrushes.HighlightText : SystemBrushes.WindowText, closeButtonArea, format);

            var textFormat = new StringFormat(StringFormatFlags.NoWrap);
            textFormat.Alignment = StringAlignment.Near;
            textFormat.LineAlignment = StringAlignment.Center;
            textFormat.Trimming = StringTrimming.EllipsisCharacter;
            e.Graphics.DrawString(TabPages[e.Index].Text, e.Font, SystemBrushes.WindowText, captionBox, textFormat);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            // The close rectangle comes from the hot tab, so a left click removes a tab only when
            // hover tracking last found the pointer over a close button and the click also lands
            // inside it.
            var hotCloseButtonRect = hotClose ? GetCloseButtonArea(GetTabRect(hotPage)) : Rectangle.Empty;
            if (e.Button == MouseButtons.Middle || (e.Button == MouseButtons.Left && hotCloseButtonRect.Contains(e.Location)))
            {
                // The first tab whose rectangle contains the click is removed, and the method then
                // returns.
                for (int i = TabPages.Count - 1; i >= 0; i --)
                    if (GetTabRect(i).Contains(e.Location))
                    {
                        // Clearing the hover state first keeps hotPage from pointing at an index
                        // that is about to be removed or shifted.
                        if (hotPage == i)
                            ClearHotPage();
                        if (OnTabPageRemove != null)
                            OnTabPageRemove((int)TabPages[i].Tag);
                        TabPages.RemoveAt(i);
                        return;
                    }
            }
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Example: a tab at X=0 with width 100 and height 20 gives side 26 (integer 80/3). The
        /// area starts at X=74 and measures 26x20; after shrinking by 2 on each side it is 22x16 at
        /// X=76, Y+2.
        /// </summary>
        private static Rectangle GetCloseButtonArea(Rectangle itemRect)
        {
            // Whatever the size of the 0.75-ratio rectangle is, simulate "sunken" effect; 
            // The rectangle might still be too big for smaller tab sizes
            var side = 4 * itemRect.Height / 3;
            var closeButtonArea = new Rectangle(itemRect.X + itemRect.Width - side, itemRect.Y, side, itemRect.Height);
            closeButtonArea.Inflate(-2, -2);
            return closeButtonArea;
        }

        private void TrackHotPage(Point location)
        {
            for (var i = 0; i < TabCount; i ++)
            {
                var rect = GetTabRect(i);
                if (rect.Contains(location))
                {
                    SetHotPage(i, location);
                    return;
                }
            }
            ClearHotPage();
        }

        private void SetHotPage(int index, Point location)
        {
            var lastPage = hotPage;
            var lastClose = hotClose;
            hotPage = index;

            var rect = GetTabRect(index);
            var closeArea = GetCloseButtonArea(rect);
            hotClose = closeArea.Contains(location);

            // Only changed rectangles are repainted: the old and new hot tabs when the pointer
            // moves to another tab, or just the close area when the pointer crosses its border
            // within one tab.
            if (lastPage != index)
            {
                if (lastPage >= 0)
                    Invalidate(GetTabRect(lastPage), false);
                Invalidate(rect, false);
            }
            else if (hotClose != lastClose)
            {
                Invalidate(closeArea, false);
            }
        }

        private void ClearHotPage()
        {
            var last = hotPage;
            hotPage = -1;
            if (last >= 0)
            {
                Invalidate(GetTabRect(last), false);
                // hotClose is left as it was when no tab was hot.
                hotClose = false;
            }
        }
        #endregion
    }
}
