// Joined from ZENBEZA's CDCDeviceButton (035) into BraleNix's namespace.
using BraleNix.Utilities;
using ZalvaRel;
using System;
using System.Windows.Forms;
using System.Drawing;
using Newtonsoft.Json;
using BraleNix.Config;

namespace BraleNix.CommandControl.CDC
{
    /// <summary>
    /// Proper button with two labels
    /// </summary>
    public class CDCDeviceButton : Button
    {
        private string _deviceName;
        private int _deviceID = 0;
        private string _deviceVersion;

        public CDCDeviceButton()
        {
        }

        /// <summary>
        /// DeviceName
        /// </summary>
        public string DeviceName
        {
            get { return _deviceName; }
            set
            {
                _deviceName = value;
            }
        }

        /// <summary>
        /// DeviceID
        /// </summary>
        public int DeviceId
        {
            get { return _deviceID; }
            set
            {
                _deviceID = value;
            }
        }

        /// <summary>
        /// Device version
        /// </summary>
        public string DeviceVersion
        {
            get { return _deviceVersion; }
            set
            {
                _deviceVersion = value;
            }
        }


        /// <summary>
        /// Paint
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            // Base painting runs first so the two labels are drawn over the normal button face and
            // text.
            base.OnPaint(e);
            // The name is drawn bold, using the control's own font family and size.
            Font boldFont = new Font(this.Font, FontStyle.Bold);
            TextFormatFlags flags = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;

            //DeviceName
            TextRenderer.DrawText(e.Graphics, DeviceName, boldFont, new Point(3, (this.Height/2)-5), ForeColor, flags);

            // The version line appears only when a version is set, so a null or empty version
            // leaves just the name.
            if (!string.IsNullOrEmpty(DeviceVersion))
            {
                //Device Version
                Font smallFont = new Font(Font.FontFamily, Font.Size * 0.8f, FontStyle.Regular);
                flags = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;
                // This line sits 15 pixels below the name, which is drawn 5 pixels above half the
                // height; with a height of 40 that is y 15 for the name and y 30 for the version.
                TextRenderer.DrawText(e.Graphics, DeviceVersion, smallFont, new Point(3, (this.Height/2)+10), Color.DarkBlue, flags);
            }
        }
    }
}
