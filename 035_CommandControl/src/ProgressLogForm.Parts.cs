// The rest of ProgressLogForm, written from its calls: the lines the walk test sends (an object's
// number, its event type, text and state; WalkTestControl.SendAlarm) and the walk mode it reports, which
// lets the walk be started.
using ZENBEZA.Utilities;

internal sealed partial class ProgressLogForm
{
  private void AddItems(object[] values) {
    AddParameters((short)values[0], (EventType)(int)values[1], (string)values[2], (AlarmStatus)(int)values[3]);
  }

  private void ApplyOperationKind(int kind) {
    okButton.Enabled = (WalkMode)kind == WalkMode.Active;
  }
}
