// Small replacement for the docking library (Crownwood.Magic), which is not served.

using System;
using System.Drawing;
using System.Windows.Forms;

namespace Crownwood.Magic.Docking
{
    /// <summary>
    /// The plain panel a content is docked in: a caption with the content's title and a close
    /// button, the content's control filling the rest, and a splitter beside it to resize it.
    /// </summary>
    internal sealed class DockingWindow : Panel
    {
        private readonly Label caption;

        internal DockingWindow(Content content)
        {
            this.Content = content;
            this.Splitter = new Splitter();

            this.caption = new Label
            {
                Dock = DockStyle.Top,
                Height = 20,
                TextAlign = ContentAlignment.MiddleLeft,
                BackColor = SystemColors.ActiveCaption,
                ForeColor = SystemColors.ActiveCaptionText,
                Text = content.FullTitle,
            };

            var close = new Button
            {
                Dock = DockStyle.Right,
                Width = 20,
                Text = "x",
                FlatStyle = FlatStyle.Flat,
            };
            close.Click += (sender, e) => this.HideWindow();
            this.caption.Controls.Add(close);

            content.Control.Dock = DockStyle.Fill;
            this.Controls.Add(content.Control);
            this.Controls.Add(this.caption);
        }

        internal Content Content { get; }

        internal Splitter Splitter { get; }

        internal void DockAt(State state)
        {
            DockStyle side;
            switch (state)
            {
                case State.DockTop: side = DockStyle.Top; break;
                case State.DockBottom: side = DockStyle.Bottom; break;
                case State.DockRight: side = DockStyle.Right; break;
                default: side = DockStyle.Left; break;
            }

            this.Content.State = state;
            this.caption.Text = this.Content.FullTitle;
            base.Dock = side;
            this.Splitter.Dock = side;

            Size size = this.Content.DisplaySize;
            if ((side == DockStyle.Left) || (side == DockStyle.Right))
            {
                if (size.Width > 0) this.Width = size.Width;
            }
            else
            {
                if (size.Height > 0) this.Height = size.Height;
            }
        }

        internal void ShowWindow()
        {
            this.Visible = true;
            this.Splitter.Visible = true;
        }

        internal void HideWindow()
        {
            this.Visible = false;
            this.Splitter.Visible = false;
        }

        /// <summary>
        /// The size the window has along its docking side.
        /// </summary>
        internal Size DockedSize => this.Size;
    }
}
