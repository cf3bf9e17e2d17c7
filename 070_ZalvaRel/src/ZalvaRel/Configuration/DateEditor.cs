/*
 * Wraps the standard DateTimeEditor, passing its edit style through unchanged, and removes the
 * time of day from whatever date the user picks. The value that comes back is always midnight of
 * the chosen day.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms.Design;

namespace ZalvaRel.Configuration
{
    public class DateEditor : UITypeEditorDisplay
    {
        private readonly DateTimeEditor _editor;

        public DateEditor()
        {
            _editor = new DateTimeEditor();
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            value = _editor.EditValue(context, provider, value);

            if (null != value)
            {
                // Assumes any non-null result from the wrapped editor is a DateTime.
                DateTime dt = (DateTime)value;
                var ticks = dt.TimeOfDay.Ticks;
                // Subtracting the time-of-day ticks leaves midnight of the same day. For example,
                // a pick at 14:00 has 504,000,000,000 ticks removed.
                value = 0 != ticks ? dt.AddTicks(-ticks) : dt;
            }

            return value;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) => _editor.GetEditStyle(context);
    }
}
