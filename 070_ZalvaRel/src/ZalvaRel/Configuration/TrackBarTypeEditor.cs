using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using UdPluginApi.Utilities;

namespace ZalvaRel.Configuration
{
	/// <summary>
	/// Variant without a clear button that turns a null result into an empty string.
	/// </summary>
	public class TrackBarTypeEditor : TrackBarTypeEditorBase
	{
		/// <summary>
		/// For the property grid, which creates editors by type; failures go to the trace.
		/// </summary>
		public TrackBarTypeEditor() : this(TraceFailureLog.Instance)
		{
		}

		public TrackBarTypeEditor(IUdFailureLog failureLog) : base(failureLog)
		{
			this.clearButton = false;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value)
		{
			var result = base.EditValue(context, provider, value);
			if (result != null)
			{
				return result;
			}
			return String.Empty;
		}
	}
}
