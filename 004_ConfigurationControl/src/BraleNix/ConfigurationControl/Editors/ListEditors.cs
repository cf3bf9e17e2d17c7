// Written: the many-item pickers of AtsDeviceConfigurator's editor map (a checked list giving a comma list of indexes).

/// <summary>Checks areas.</summary>
internal sealed class AreaListEditor : CheckedListEditorBase
{
}

/// <summary>Checks fields.</summary>
internal sealed class FieldListEditor : CheckedListEditorBase
{
}

/// <summary>Checks schedules.</summary>
internal sealed class ScheduleListEditor : CheckedListEditorBase
{
}

/// <summary>Checks slots.</summary>
internal sealed class SlotListEditor : CheckedListEditorBase
{
}

/// <summary>Checks the events that pass the filter.</summary>
internal sealed class EventFilterEditor : CheckedListEditorBase
{
}

/// <summary>Checks the groups of a user.</summary>
internal sealed class UserGroupEditor : CheckedListEditorBase
{
}

/// <summary>Checks the groups of an input.</summary>
internal sealed class InputGroupEditor : CheckedListEditorBase
{
}

/// <summary>Checks the areas of an input.</summary>
internal sealed class InputAreaEditor : CheckedListEditorBase
{
}

/// <summary>Checks the inputs linked to this one.</summary>
internal sealed class InputLinkEditor : CheckedListEditorBase
{
}
