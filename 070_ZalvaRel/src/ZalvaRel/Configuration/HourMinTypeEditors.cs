using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using UdPluginApi.Utilities;

namespace ZalvaRel.Configuration
{
	/// <summary>
	/// Hosts one of the duration forms as the property grid's drop-down, as MinSecTypeEditor does
	/// with MinSecEditor, and returns the form's result.
	/// </summary>
	internal static class DurationDropDown
	{
		internal delegate Form CreateForm(object value, object min, object max, object defaultValue, StringConverter typeConverter, IWindowsFormsEditorService editorService);

		/// <summary>
		/// Without the editor service the value comes back unchanged; on error it returns null.
		/// </summary>
		internal static object Edit(IUdFailureLog failureLog, ITypeDescriptorContext context, IServiceProvider provider, object value, CreateForm create, Func<Form, int?> result)
		{
			try
			{
				var editorService = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
				if (editorService == null)
				{
					return value;
				}
				var item = (PropertySpecDescriptor)context.PropertyDescriptor;
				StringConverter converter = null;
				if (item.pSpec.DevTypeConverter != null)
				{
					converter = ((PropBag)context.Instance).TypeEditor.GetEditor(item.pSpec.DevTypeConverter) as StringConverter;
				}
				Form form = create(value, item.pSpec.GetMinValue(), item.pSpec.MaxValue, item.pSpec.DefaultValue, converter, editorService);
				form.TopLevel = false;
				form.MaximizeBox = false;
				form.MinimizeBox = false;
				form.ControlBox = false;
				form.ShowInTaskbar = false;
				form.FormBorderStyle = FormBorderStyle.None;
				editorService.DropDownControl(form);
				return result(form);
			}
			catch (Exception ex)
			{
				if (failureLog.LogOn)
				{
					failureLog.Write(string.Format("Error in duration editor EditValue ({0}, {1}, {2}):\n{3}", context, provider, value, ex));
				}
				return null;
			}
		}
	}

	/// <summary>
	/// Edits a duration in hours and minutes.
	/// </summary>
	public class HourMinTypeEditor : MinSecTypeEditor
	{
		private readonly IUdFailureLog failureLog;

		public HourMinTypeEditor() : this(TraceFailureLog.Instance)
		{
		}

		public HourMinTypeEditor(IUdFailureLog failureLog) : base(failureLog)
		{
			this.failureLog = failureLog;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			return DurationDropDown.Edit(failureLog, context, provider, value,
				(v, min, max, defaultValue, converter, service) => new HourMinEditor(v, min, max, defaultValue, converter, service),
				form => ((HourMinEditor)form).GetResult);
		}
	}

	/// <summary>
	/// Edits a duration in hours and minutes with the HourMinEditorTP form.
	/// </summary>
	public class HourMinTypeEditorTP : MinSecTypeEditorTP
	{
		private readonly IUdFailureLog failureLog;

		public HourMinTypeEditorTP() : this(TraceFailureLog.Instance)
		{
		}

		public HourMinTypeEditorTP(IUdFailureLog failureLog) : base(failureLog)
		{
			this.failureLog = failureLog;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			return DurationDropDown.Edit(failureLog, context, provider, value,
				(v, min, max, defaultValue, converter, service) => new HourMinEditorTP(v, min, max, defaultValue, converter, service),
				form => ((HourMinEditorTP)form).GetResult);
		}
	}

	/// <summary>
	/// Edits a duration in hours, minutes and seconds.
	/// </summary>
	public class HourMinSecTypeEditor : MinSecTypeEditor
	{
		private readonly IUdFailureLog failureLog;

		public HourMinSecTypeEditor() : this(TraceFailureLog.Instance)
		{
		}

		public HourMinSecTypeEditor(IUdFailureLog failureLog) : base(failureLog)
		{
			this.failureLog = failureLog;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			return DurationDropDown.Edit(failureLog, context, provider, value,
				(v, min, max, defaultValue, converter, service) => new HourMinSecEditor(v, min, max, defaultValue, converter, service),
				form => ((HourMinSecEditor)form).GetResult);
		}
	}

	/// <summary>
	/// The hours, minutes and seconds editor as the TP editors show it.
	/// </summary>
	public class HourMinSecTypeEditorTP : MinSecTypeEditorTP
	{
		private readonly IUdFailureLog failureLog;

		public HourMinSecTypeEditorTP() : this(TraceFailureLog.Instance)
		{
		}

		public HourMinSecTypeEditorTP(IUdFailureLog failureLog) : base(failureLog)
		{
			this.failureLog = failureLog;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			return DurationDropDown.Edit(failureLog, context, provider, value,
				(v, min, max, defaultValue, converter, service) => new HourMinSecEditor(v, min, max, defaultValue, converter, service),
				form => ((HourMinSecEditor)form).GetResult);
		}
	}
}
