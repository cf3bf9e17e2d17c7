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
		public TrackBarTypeEditorClear(IUdFailureLog failureLog) : base(failureLog)
		{
			this.clearButton = true;
		}
	}
}
