/*
 * Adds an information icon to the right of each form control that has tool-tip text, and shows
 * that text on hover or click. The constructor scans the form's controls once, so controls added
 * later, or given a tool tip later, get no icon. Each icon keeps its control in Tag, and the
 * handlers look the text up again through it each time.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;


namespace BraleNixPlugin
{
	internal sealed class ToolTipBinder
	{
		private readonly Form form;

		private readonly ToolTip toolTip;

		internal ToolTipBinder(Form form, ToolTip toolTip)
		{
			this.form = form;
			this.toolTip = toolTip;
			Image image = SystemIcons.Information.ToBitmap();
			List<PictureBox> icons = new List<PictureBox>();
			foreach (Control control in this.form.Controls)
			{
				if ((control == null) || string.IsNullOrWhiteSpace(this.toolTip.GetToolTip(control)))
					continue;

				// Placed 3 pixels right of the control's right edge and aligned with its top; all
				// icons share one bitmap.
				icons.Add(new PictureBox
				{
					Size = new Size(16, 16),
					SizeMode = PictureBoxSizeMode.Zoom,
					Image = image,
					Left = control.Left + control.Width + 3,
					Top = control.Top,
					Tag = control
				});
			
			}
			foreach (PictureBox icon in icons)
			{
				form.Controls.Add(icon);
				icon.MouseEnter += new System.EventHandler(this.OnIconMouseEnter);
				icon.MouseLeave += new System.EventHandler(this.OnIconMouseLeave);
				icon.Click += new System.EventHandler(this.OnIconClick);
			}
		}

		private void ShowToolTip(PictureBox icon, int duration)
		{
			Control control;
			if ((icon == null) || ((control = (Control)icon.Tag) == null))
				return;
				
			string text = this.toolTip.GetToolTip(control);
			if (string.IsNullOrWhiteSpace(text))
				return;

			// Offset of the icon from the form's outer top-left corner, plus the icon's height, so
			// the tip appears below the icon.
			Point point = this.form.PointToScreen(icon.Location);
			point.X -= this.form.Location.X;
			point.Y -= this.form.Location.Y;
			point.Y += icon.Height;
			this.toolTip.Show(text, this.form, point, duration);
		}

		private void OnIconClick(object sender, System.EventArgs e)
		{
			this.ShowToolTip(sender as PictureBox, this.toolTip.AutoPopDelay);
		}

		private void OnIconMouseEnter(object sender, System.EventArgs e)
		{
			// Hovering shows the tip with int.MaxValue as its duration, so it stays until
			// MouseLeave hides it; a click uses the tool tip's AutoPopDelay instead.
			this.ShowToolTip(sender as PictureBox, 2147483647);
		}

		private void OnIconMouseLeave(object sender, System.EventArgs e)
		{
			this.toolTip.Hide(this.form);
		}
	}
}
