/*
 * A track-bar drop-down without a Clear button: it passes false for the clear flag and adds
 * nothing else to TrackBarEditorBase.
 */
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace ZalvaRel.Configuration
{
	public class TrackBarEditor : TrackBarEditorBase
	{
		public TrackBarEditor(object value, object min, object max, object defaultValue, System.ComponentModel.StringConverter typeConverter, IWindowsFormsEditorService fes) : base(value, min, max, defaultValue, typeConverter, fes, false)
		{
		}
	}
}
