// Written: the one-item pickers of AtsDeviceConfigurator's editor map (a drop-down list of the property's items).

/// <summary>Picks one entry of the property's list.</summary>
internal sealed class ComboListEditor : SelectorEditorBase
{
}

/// <summary>Picks a keypad.</summary>
internal sealed class KeypadSelectorEditor : SelectorEditorBase
{
}

/// <summary>Picks an input.</summary>
internal sealed class InputSelectorEditor : SelectorEditorBase
{
}

/// <summary>Picks a slot.</summary>
internal sealed class SlotSelectorEditor : SelectorEditorBase
{
}

/// <summary>Picks a user.</summary>
internal sealed class UserSelectorEditor : SelectorEditorBase
{
}

/// <summary>Picks a slot number.</summary>
internal sealed class SlotNumberEditor : SelectorEditorBase
{
}

/// <summary>Picks the mode of an input.</summary>
internal sealed class InputModeEditor : SelectorEditorBase
{
}

/// <summary>Picks an event type.</summary>
internal sealed class EventTypeEditor : SelectorEditorBase
{
}

/// <summary>Picks the location of a device.</summary>
internal sealed class LocationEditor : SelectorEditorBase
{
}
