// Joined from SYTELOR 019 (src/System/Windows/Forms/CustomControlHost.cs): the date picker the log view's tool strip hosts, internal to this plug-in.
using System.Drawing;
using System.Windows.Forms.Design;

namespace System.Windows.Forms
{
    /// <summary>
    /// The parameterless constructor hosts an empty Control so that the designer can create the
    /// item.
    /// </summary>
    internal class CustomToolStripControlHost : ToolStripControlHost
    {
        public CustomToolStripControlHost() : base(new Control())
        { }

        public CustomToolStripControlHost(Control c) : base (c)
        { }

    }

    /// <summary>
    /// Hosts a short-format DateTimePicker inside a FlowLayoutPanel, for use in tool and status
    /// strips.
    /// </summary>
    [ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip |
                                   ToolStripItemDesignerAvailability.StatusStrip)]
    internal class ToolStripDateTimePicker : CustomToolStripControlHost
    {
        public ToolStripDateTimePicker() : base(CreateControlInstance())
        { }

        public FlowLayoutPanel FlowLayoutPanel
        {
            get { return Control as FlowLayoutPanel; }
        }

        public DateTimePicker DateTimePicker
        {
            get 
            {
                // The picker is the panel's first and only child, as added in
                // CreateControlInstance.
                return Control.Controls[0] as DateTimePicker;

            }
        }

        public DateTime Value
        {
            get { return DateTimePicker.Value; }
            set { DateTimePicker.Value = value; }
        }



        /// <summary>
        /// Builds the panel that wraps the picker. The host sizes itself to this panel, not to the
        /// picker directly.
        /// </summary>
        private static Control CreateControlInstance()
        {
            DateTimePicker t = new DateTimePicker();
            FlowLayoutPanel backPanel = new FlowLayoutPanel();

            t.Format = DateTimePickerFormat.Short;
            t.Font = new Font(new FontFamily(System.Drawing.Text.GenericFontFamilies.SansSerif), 8.25F, FontStyle.Regular, GraphicsUnit.Point, 238);
            // Gives the picker a fixed starting value until a caller sets Value.
            DateTime d = new DateTime(2000, 1, 1, 0, 0, 0);
            t.Value = d;
            t.Width = 86;

            // A transparent panel lets the strip background show around the picker.
            backPanel.BackColor = Color.Transparent;
            backPanel.Controls.Add(t);

            return backPanel;
        }

    }
}
