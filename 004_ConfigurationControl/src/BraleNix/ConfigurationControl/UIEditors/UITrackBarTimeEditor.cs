// Joined from 036_ZENBEZA/src/ZENBEZA/ConfigurationControl/UIEditors/UITrackBarTimeEditor.cs (registered by IocExtensions).
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using BraleNix.ConfigurationControl.Converters;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;

namespace BraleNix.ConfigurationControl.UIEditors
{
    /// <summary>
    /// Property-grid editor that shows a slider in a drop-down and turns the picked integer into a
    /// time string through IntToTimeStringConverter.
    /// </summary>
    public class UITrackBarTimeEditor : UITypeEditor
    {
        /// <summary>
        /// When true the drop-down uses the variant with a clear button; the constructor always
        /// sets it, so derived types must reset it to get the plain slider.
        /// </summary>
        protected bool clearButton;
        private readonly IUdFailureLog failureLog;

        internal UITrackBarTimeEditor(IUdFailureLog log)
        {
            failureLog = log;
            clearButton = true;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        /// <summary>
        /// Returns the input unchanged when no editor service is available, and null after any
        /// exception, so callers must accept a null value.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            try
            {
                var service = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
                if (service != null)
                {
                    TrackBarEditorBase trackBarEditor;
                    // Slider range is fixed at 1 to 6500 in steps of 1 for both variants.
                    if (clearButton)
                        trackBarEditor = new TrackBarEditorClear(value, 1, 6500, 1, new IntToTimeStringConverter(),
                            service);
                    else
                        trackBarEditor = new TrackBarEditor(value, 1, 6500, 1, new IntToTimeStringConverter(),
                            service);
                    // The form is hosted inside the drop-down, so it must not be top level and
                    // needs no caption, box buttons, taskbar entry or border.
                    trackBarEditor.TopLevel = false;
                    trackBarEditor.MaximizeBox = false;
                    trackBarEditor.MinimizeBox = false;
                    trackBarEditor.ControlBox = false;
                    trackBarEditor.ShowInTaskbar = false;
                    trackBarEditor.FormBorderStyle = FormBorderStyle.None;
                    // Blocks until the drop-down closes; the result is read only afterwards.
                    service.DropDownControl(trackBarEditor);
                    value = trackBarEditor.GetResult;
                    return value;
                }

                return value;
            }
            catch (Exception ex)
            {
                // Logging happens only when the log is switched on; the exception is swallowed
                // either way.
                if (failureLog.LogOn)
                    failureLog.Write($"{context} {provider} {value} {ex}");
                return null;
            }
        }
    }
}
