using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using UdPluginApi.Utilities;

namespace ZalvaRel.Configuration
{
	/// <summary>
	/// Variant whose slider form offers a clear button.
	/// </summary>
	public class TrackBarTypeEditorClear : TrackBarTypeEditorBase
	{
		/// <summary>
		/// For the property grid, which creates editors by type; failures go to the trace.
		/// </summary>
		public TrackBarTypeEditorClear() : this(TraceFailureLog.Instance)
		{
		}

		public TrackBarTypeEditorClear(IUdFailureLog failureLog) : base(failureLog)
		{
			this.clearButton = true;
		}
	}
}
