// Joined from 036_ZENBEZA/src/ZENBEZA/ConfigurationControl/UIEditors/UITrackBarPercentEditor.cs (registered by IocExtensions).
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using ZalvaRel.Configuration;
using UdPluginApi.Utilities;
using BraleNix.ConfigurationControl.Converters;

namespace BraleNix.ConfigurationControl.UIEditors
{
    /// <summary>
    /// Drop-down editor for a percentage from 0 to 100, shown with a clear button unless
    /// clearButton is set false.
    /// </summary>
    public class UITrackBarPercentEditor : System.Drawing.Design.UITypeEditor
    {
        protected bool clearButton;
        private readonly IUdFailureLog LocalFailureLog;

        internal UITrackBarPercentEditor(IUdFailureLog localFailureLog)
        {
            LocalFailureLog = localFailureLog;
            clearButton = true;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Any failure, including a null context or provider, is logged and turns into a null
            // value.
            try
            {
                TrackBarEditorBase e = null;
                IWindowsFormsEditorService service = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;

                PropertyDescriptor propDesc = context.PropertyDescriptor;
                if (service != null)
                {
                    if (clearButton == true)
                    {
                        // Range 0 to 100 with 0 as the third argument; values are shown as percent
                        // strings.
                        e = new TrackBarEditorClear(value, 0, 100, 0, new IntToPercentStringConverter(), service);
                    }
                    else
                    {
                        e = new TrackBarEditor(value, 0, 100, 0, new IntToPercentStringConverter(), service);
                    }
                    ((Form)e).TopLevel = false;
                    ((Form)e).MaximizeBox = false;
                    ((Form)e).MinimizeBox = false;
                    ((Form)e).ControlBox = false;
                    ((Form)e).ShowInTaskbar = false;
                    ((Form)e).FormBorderStyle = FormBorderStyle.None;
                    service.DropDownControl(e);
                    // Read only after the drop-down closes, so it holds the final slider position.
                    value = e.GetResult;
                }
            }
            catch (Exception ex)
            {
                // Logging happens only when the failure log is switched on.
                if (LocalFailureLog.LogOn)
                    LocalFailureLog.Write(String.Format("UITrackBarPercentEditor.EditValue() Failed: {0} {1} {2} {3}", context, provider, value, ex));
                return null;
            }
            return value;
        }
    }
}
