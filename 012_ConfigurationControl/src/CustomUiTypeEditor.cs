/// <summary>
/// Property-id pattern of the schedule's date properties, which DataEditDialog.ValidateChange checks.
/// </summary>
internal static class CustomUiTypeEditor
{
    internal const string cx = @"^armSchedule(Start|End)Date";
}
