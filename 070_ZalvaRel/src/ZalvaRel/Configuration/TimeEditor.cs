/*
 * Edits a duration in a property grid through a drop-down. EditValue hosts a DurationForm in the
 * grid's editor service and returns the form's total seconds once the drop-down closes. When
 * anything fails, the error goes to the injected failure log if logging is on, and the edit yields
 * null.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using UdPluginApi.Utilities;

namespace ZalvaRel.Configuration
{
	public class TimeEditor : UITypeEditor
	{
		private readonly IUdFailureLog failureLog;

		/// <summary>
		/// For the property grid, which creates editors by type; failures go to the trace.
		/// </summary>
		public TimeEditor() : this(TraceFailureLog.Instance)
		{
		}

		public TimeEditor(IUdFailureLog failureLog)
		{
			this.failureLog = failureLog;
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value)
		{
			// fetch service
			var winFormsService = provider.GetService(typeof (IWindowsFormsEditorService)) as IWindowsFormsEditorService;
			// if service not found, return
			if (winFormsService == null)
			{
				// Without the Windows Forms editor service there is nowhere to show the drop-down,
				// so the value passes through unchanged.
				return value;
			}

			try
			{
				// The form is made a borderless child, not a top-level window, because
				// DropDownControl adds it as a control, and WinForms refuses to add a top-level
				// form to another control.
				var form = new DurationForm(value)
				           {
				               // form style
				               TopLevel = false,
				               MaximizeBox = false,
				               MinimizeBox = false,
				               ControlBox = false,
				               ShowInTaskbar = false,
				               FormBorderStyle = FormBorderStyle.None
				           };
				using (form)
				{
					// DropDownControl blocks until the drop-down closes, so the total is read
					// after the user is done; the using block disposes the form only after that
					// read.
					winFormsService.DropDownControl(form);
					// return result
					return form.GetTotalSeconds();
				}
			}
			catch (Exception exception)
			{
				if (this.failureLog.LogOn)
				{
					this.failureLog.Write(String.Format(StringTable.mp(-649236922), context, provider, value, exception));
				}
				// When showing or reading the form throws, the edit returns null rather than the
				// old value.
				return null;
			}
		}
	}
}
