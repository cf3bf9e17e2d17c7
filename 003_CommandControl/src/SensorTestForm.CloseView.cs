// The view interface's CloseView, which SensorTestForm.cs lacks (its other views close themselves
// on the UI thread the same way).
internal sealed partial class SensorTestForm
{
	void ColumnSettings.CloseView()
	{
		ControlExtensions2.InvokeSafely(this, Close);
	}
}
