/*
 * Wraps standard WinForms controls so they can sit inside a ToolStrip or StatusStrip as items.
 * Each subclass passes a control built by a static CreateControlInstance to the
 * ToolStripControlHost constructor, because instance members are not usable before the base
 * constructor runs. Each subclass exposes that control through a typed property that casts
 * Control. The date picker is hosted inside a FlowLayoutPanel, and the month calendar re-raises
 * its control's DateChanged event with the item as sender.
 */
using System.Drawing;
using System.Windows.Forms.Design;

namespace System.Windows.Forms
{
    public class CustomToolStripControlHost : ToolStripControlHost
    {
        /// <summary>
        /// Hosts a plain empty Control when no control is given.
        /// </summary>
        public CustomToolStripControlHost() : base(new Control())
        { }

        public CustomToolStripControlHost(Control c) : base (c)
        { }

    }

    /// <summary>
    /// Lets the designer offer this item on ToolStrip and StatusStrip only.
    /// </summary>
    [ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip |
                                   ToolStripItemDesignerAvailability.StatusStrip)]
    public class ToolStripDateTimePicker : CustomToolStripControlHost
    {
        public ToolStripDateTimePicker() : base(CreateControlInstance())
        { }

        /// <summary>
        /// Returns null if the hosted control is not a FlowLayoutPanel.
        /// </summary>
        public FlowLayoutPanel FlowLayoutPanel
        {
            get { return Control as FlowLayoutPanel; }
        }

        public DateTimePicker DateTimePicker
        {
            get 
            {
                // The picker is the panel's first child, as added in CreateControlInstance;
                // inserting another control before it would change what this returns.
                return Control.Controls[0] as DateTimePicker;

            }
        }

        /// <summary>
        /// Forwarded to the inner picker, so the picker's own MinDate and MaxDate limits apply when
        /// setting it.
        /// </summary>
        public DateTime Value
        {
            get { return DateTimePicker.Value; }
            set { DateTimePicker.Value = value; }
        }



        private static Control CreateControlInstance()
        {
            DateTimePicker t = new DateTimePicker();
            FlowLayoutPanel backPanel = new FlowLayoutPanel();

            t.Format = DateTimePickerFormat.Short;
            // The font is 8.25 points in a generic sans-serif family.
            t.Font = new Font(new FontFamily(System.Drawing.Text.GenericFontFamilies.SansSerif), 8.25F, FontStyle.Regular, GraphicsUnit.Point, 238);
            // The picker shows 1 January 2000 until a caller sets Value.
            DateTime d = new DateTime(2000, 1, 1, 0, 0, 0);
            t.Value = d;
            t.Width = 86;

            // The transparent panel lets the strip background show around the picker.
            backPanel.BackColor = Color.Transparent;
            backPanel.Controls.Add(t);

            return backPanel;
        }

    }

    [ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip |
                                       ToolStripItemDesignerAvailability.StatusStrip)]
    public class ToolStripMaskedTextBox : CustomToolStripControlHost
    {
        public ToolStripMaskedTextBox()
            : base(CreateControlInstance())
        { }


        public MaskedTextBox MaskedTextBox
        {
            get
            {
                return Control as MaskedTextBox;
            }
        }

        private static Control CreateControlInstance()
        {
            // PasswordChar makes typed characters display as '*'.
            return new MaskedTextBox() { PasswordChar = '*' };         
        }
    }

    [ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip |
                               ToolStripItemDesignerAvailability.StatusStrip)]
    public class ToolStripNumericUpDown : CustomToolStripControlHost
    {
        public ToolStripNumericUpDown()
            : base(CreateControlInstance())
        {
        }

        public NumericUpDown NumericUpDown
        {
            get { return Control as NumericUpDown; }
        }

        private static Control CreateControlInstance()
        {
            return new NumericUpDown();
        }
    }

    [ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip |
                               ToolStripItemDesignerAvailability.StatusStrip)]
    public class ToolStripCheckBox : CustomToolStripControlHost
    {
        public ToolStripCheckBox() : base(CreateControlInstance())
        {
        }

        public CheckBox CheckBox
        {
            get { return Control as CheckBox; }
        }

        private static Control CreateControlInstance()
        {
            return new CheckBox();
        }
    }


    [ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip |
                               ToolStripItemDesignerAvailability.StatusStrip)]
    public class ToolStripMonthCalendar : CustomToolStripControlHost
    {
        public ToolStripMonthCalendar()
            : base(CreateControlInstance())
        {
        }

        public MonthCalendar MonthCalendarControl
        {
            get { return Control as MonthCalendar; }
        }

        public Day FirstDayOfWeek
        {
            get { return MonthCalendarControl.FirstDayOfWeek; }
            set { MonthCalendarControl.FirstDayOfWeek = value; }
        }


        public void AddBoldedDate(DateTime dateToBold)
        {
            MonthCalendarControl.AddBoldedDate(dateToBold);
        }


        /// <summary>
        /// Hooks the calendar's DateChanged when the host subscribes to its control's events; the
        /// cast requires the hosted control to be a MonthCalendar.
        /// </summary>
        protected override void OnSubscribeControlEvents(Control c)
        {
            base.OnSubscribeControlEvents(c);
            ((MonthCalendar)c).DateChanged += new DateRangeEventHandler(MonthCalendar_DateChanged);
        }
        /// <summary>
        /// Removing with a new delegate works because delegates with the same target and method
        /// compare equal.
        /// </summary>
        protected override void OnUnsubscribeControlEvents(Control c)
        {
            base.OnUnsubscribeControlEvents(c);

            ((MonthCalendar)c).DateChanged -= new DateRangeEventHandler(MonthCalendar_DateChanged);
        }

        public event DateRangeEventHandler DateChanged;
        /// <summary>
        /// Forwards the event with this item rather than the calendar as sender; nothing happens
        /// when no handler is attached.
        /// </summary>
        private void MonthCalendar_DateChanged(object sender, DateRangeEventArgs e)
        {
            if (DateChanged != null)
                DateChanged(this, e);
        }

        private static Control CreateControlInstance()
        {
            return new MonthCalendar();
        }
    }
}
