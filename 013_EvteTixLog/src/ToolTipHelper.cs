using System;
using System.Windows.Forms;

namespace EvteTix.Log
{
    /// <summary>
    /// Handlers for HandleCreated that give the hosted control of a tool strip item its tool tip.
    /// </summary>
    internal static class ToolTipHelper
    {
        public static EventHandler ForComboBox(string text)
        {
            return (sender, e) => SetToolTip(sender as Control, text);
        }

        public static EventHandler ForTextBox(string text)
        {
            return (sender, e) => SetToolTip(sender as Control, text);
        }

        private static void SetToolTip(Control control, string text)
        {
            if (control == null)
                return;
            var toolTip = new ToolTip();
            toolTip.SetToolTip(control, text);
            control.Disposed += (s, e) => toolTip.Dispose();
        }
    }
}
